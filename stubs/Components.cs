// Stand-in for Unity, not the engine: animation events, renderers, audio and particles; sound and particles
// are printed in place of speakers and a screen, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Parameters drive this stub's clip events directly. An event's timer runs while its parameter
    /// equals the event's value and restarts when the parameter changes, unlike Unity, which plays
    /// states from an Animator Controller.
    /// </summary>
    public class Animator : Behaviour
    {
        private record ClipEvent(string Parameter, object Value, float Time, string Method, bool Loop)
        {
            public float Elapsed;
        }

        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private List<ClipEvent> _events = new List<ClipEvent>();

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);

        public void AddEvent(string parameter, object value, float time, string method, bool loop) => _events.Add(new ClipEvent(parameter, value, time, method, loop));

        private void Set(string name, object value)
        {
            if (!Equals(_parameters.GetValueOrDefault(name), value))
            {
                _events.Where(e => e.Parameter == name).ToList().ForEach(e => e.Elapsed = 0);
            }

            _parameters[name] = value;
        }

        internal void Tick()
        {
            foreach (ClipEvent clipEvent in _events.Where(e => Equals(_parameters.GetValueOrDefault(e.Parameter), e.Value)))
            {
                clipEvent.Elapsed += Time.deltaTime;

                if (clipEvent.Elapsed >= clipEvent.Time)
                {
                    clipEvent.Elapsed = clipEvent.Loop ? clipEvent.Elapsed - clipEvent.Time : float.MinValue;
                    Engine.SendMessage(gameObject, clipEvent.Method);
                }
            }
        }

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy._parameters = new Dictionary<string, object>(_parameters);
            copy._events = _events.Select(e => e with { }).ToList();
            return copy;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Behaviour
    {
        public Color startColor, endColor;
        public bool emitting;
    }

    public class Camera : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;

        public void Play() => Print(clip, volume);
        public void PlayOneShot(AudioClip clip, float volumeScale) => Print(clip, volume * volumeScale);

        private void Print(AudioClip clip, float volume) => Console.WriteLine($"sound {clip.name} volume {volume:0.00} pitch {pitch:0.00}");
    }

    public class ParticleSystem : Component
    {
        private Color _startColor = Color.white;

        public MainModule main => new MainModule(this);

        public void Play() => Console.WriteLine($"particles {name} at {transform.position}");

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) => _system = system;

            public Color startColor
            {
                get => _system._startColor;
                set => _system._startColor = value;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> _calls;

        public void AddListener(UnityAction<T0> call) => _calls += call;
        public void Invoke(T0 arg0) => _calls?.Invoke(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
        public GameObject pointerDrag;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Behaviour
    {
        private float _value;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => _value;
            set
            {
                _value = value;
                // Unlike Unity's Slider, the value is not clamped to a minimum and maximum, and
                // onValueChanged fires even when the value stays the same.
                onValueChanged.Invoke(value);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = input;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Subtracts the rect's position only, ignoring the camera, rotation and scale, and
            // always returns true. Unity returns false when the point cannot be projected onto the
            // rect's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
        public bool wasReleasedThisFrame { get; internal set; }
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class InputControl
    {
    }

    public static class InputSystem
    {
        internal static readonly Dictionary<string, ButtonControl> Controls = new Dictionary<string, ButtonControl>();

        /// <summary>
        /// A path with no control gets a new, unpressed ButtonControl, so this never returns null.
        /// Unity returns null when no control matches the path.
        /// </summary>
        public static InputControl FindControl(string path) => Controls.TryGetValue(path, out ButtonControl control) ? control : Controls[path] = new ButtonControl();
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent
    {
    }

    public class FloatParameter
    {
        public float value;

        /// <summary>
        /// Sets only the value, whereas Unity's Override also turns on the parameter's override
        /// state.
        /// </summary>
        public void Override(float x) => value = x;
    }

    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter();
        public FloatParameter contrast = new FloatParameter();
    }
}

namespace Unity.Cinemachine
{
    using UnityEngine;

    public struct CameraTarget
    {
        public Transform TrackingTarget;
    }

    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineCamera : MonoBehaviour
    {
        public CameraTarget Target;
        public LensSettings Lens;
    }

    public class CinemachinePositionComposer : MonoBehaviour
    {
        public Vector3 TargetOffset;
        public Vector3 Damping;
    }

    public class CinemachineConfiner2D : MonoBehaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float AmplitudeGain;
    }
}
