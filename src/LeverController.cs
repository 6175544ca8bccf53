/*
 * Lets the player toggle a lever by pressing interact while standing in its trigger. The lever
 * then animates its attached transforms between their recorded starting state and an offset,
 * rotated or scaled state. Entering the trigger subscribes Toggle to the input handler's interact
 * event, and leaving it unsubscribes. A toggle starts the animator and the transform easing
 * together. No new toggle is accepted until the animator has called AnimationFinished and every
 * transform has reached its goal. Start records each transform's initial state, and all later
 * targets are measured from it.
 */
using UnityEngine;

public class LeverController: MonoBehaviour
{
    public bool IsOn { get; private set; }
    
    [Header("Transforms")]
    [SerializeField] private LeverTransform[] _attachedTransforms;
    
    private Animator _animator;
    /// <summary>
    /// These arrays are parallel to _attachedTransforms. Start values are fixed once in Start, and
    /// targets are recomputed on every toggle.
    /// </summary>
    private Vector3[] _startPositions;
    private Vector3[] _startRotations;
    private Vector3[] _startScales;
    private Vector3[] _targetPositions;
    private Vector3[] _targetRotations;
    private Vector3[] _targetScales;
    private InputHandler _inputHandler;
    /// <summary>
    /// This is true from a toggle until both completion flags are set, and while it is true Toggle
    /// does nothing.
    /// </summary>
    private bool _isAnimating;
    /// <summary>
    /// Only AnimationFinished sets this.
    /// </summary>
    private bool _animationFinished;
    private bool _transformsFinished;
    
    private void Start()
    {
        _animator = GetComponent<Animator>();
        _inputHandler = InputHandler.Instance;

        int transformCount = _attachedTransforms.Length;

        _startPositions = new Vector3[transformCount];
        _startRotations = new Vector3[transformCount];
        _startScales = new Vector3[transformCount];
        _targetPositions = new Vector3[transformCount];
        _targetRotations = new Vector3[transformCount];
        _targetScales = new Vector3[transformCount];

        for (int i = 0; i < transformCount; i++)
        {
            Transform target = _attachedTransforms[i].Target;

            // Entries without a target keep zeroed slots in every array, and SetTargets and
            // UpdateTransforms skip them the same way.
            if (target == null)
            {
                continue;
            }

            // Targets start equal to the start values, so nothing moves before the first toggle.
            _startPositions[i] =_targetPositions[i] = target.position;
            _startRotations[i] =_targetRotations[i] = target.eulerAngles;
            _startScales[i] =_targetScales[i] = target.localScale;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.TryGetComponent<PlayerMovementController>(out _))
        {
            // The interact key only reaches Toggle while the player is inside the trigger, because
            // the handler is attached here and removed on exit.
            _inputHandler.InteractTriggered += Toggle;
        }
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.TryGetComponent<PlayerMovementController>(out _))
        {
            _inputHandler.InteractTriggered -= Toggle;
        }
    }

    private void Update()
    {
        if (!_isAnimating)
        {
            return;
        }

        UpdateTransforms();

        // Both the animator and the transforms must finish. Whichever finishes last clears
        // _isAnimating, either here or in AnimationFinished.
        if (_animationFinished && _transformsFinished)
        {
            _isAnimating = false;
        }
    }

    private void Toggle()
    {
        // A toggle that arrives during an animation is dropped, not queued.
        if (_isAnimating)
        {
            return;
        }
        
        _isAnimating = true;
        _animationFinished = false;
        _transformsFinished = false;
        
        IsOn = !IsOn;
        SetTargets();
        
        // The end of the animation driven by the "Active" bool is reported back through
        // AnimationFinished.
        _animator.SetBool("Active", IsOn);
    }

    private void SetTargets()
    {
        for (int i = 0; i < _attachedTransforms.Length; i++)
        {
            LeverTransform leverTransform = _attachedTransforms[i];

            if (leverTransform.Target == null)
            {
                continue;
            }

            // A target is either start plus the full offset (on) or the start itself (off), so
            // repeated toggles never accumulate.
            float value = IsOn ? 1 : 0;

            switch (leverTransform.TransformType)
            {
                case TransformType.Move:
                {
                    // For example, start (2,0,0) with Move (0,3) gives (2,3,0) when on and (2,0,0)
                    // when off.
                    _targetPositions[i] = _startPositions[i] + (Vector3)(leverTransform.Move * value);
                    break;
                }
                case TransformType.Rotate:
                {
                    // Only z rotation changes. For example, start z 10 with Rotate 90 gives a
                    // target of z 100 when on.
                    _targetRotations[i] = _startRotations[i] + new Vector3(0, 0, leverTransform.Rotate * value);
                    break;
                }
                case TransformType.Scale:
                {
                    // Scale multiplies instead of adding, so "off" uses factor 1. For example,
                    // start (1,1,1) with Scale 2 gives (2,2,2) when on.
                    float scaleValue = IsOn ? leverTransform.Scale : 1;
                    _targetScales[i] = _startScales[i] * scaleValue;
                    break;
                }
            }
        }
    }

    private void UpdateTransforms()
    {
        // The flag starts true, and any transform still short of its goal clears it, so an empty
        // array counts as finished at once.
        _transformsFinished = true;
        
        for (int i = 0; i < _attachedTransforms.Length; i++)
        {
            LeverTransform leverTransform = _attachedTransforms[i];
            
            if (leverTransform.Target == null)
            {
                continue;
            }

            Transform targetTransform = leverTransform.Target;
            // Speed is in units per second for Move and Scale, and in degrees per second for
            // Rotate.
            float speed = leverTransform.Speed;

            switch (leverTransform.TransformType)
            {
                case TransformType.Move:
                {
                    targetTransform.position = Vector3.MoveTowards(targetTransform.position, _targetPositions[i], speed * Time.deltaTime);
                    
                    if (targetTransform.position != _targetPositions[i])
                    {
                        _transformsFinished = false;
                    }
                    
                    break;
                }
                case TransformType.Rotate:
                {
                    Vector3 currentRot = targetTransform.eulerAngles;
                    // MoveTowardsAngle takes the shorter way round, so going from 350 to 10 turns
                    // 20 degrees, not 340.
                    currentRot.z = Mathf.MoveTowardsAngle(currentRot.z, _targetRotations[i].z, speed * Time.deltaTime);
                    targetTransform.eulerAngles = currentRot;

                    // DeltaAngle measures across the 0/360 wrap, so 359.995 against a target of 0
                    // counts as finished.
                    if (Mathf.Abs(Mathf.DeltaAngle(currentRot.z, _targetRotations[i].z)) > .01f)
                    {
                        _transformsFinished = false;
                    }
                    
                    break;
                }
                case TransformType.Scale:
                {
                    targetTransform.localScale = Vector3.MoveTowards(targetTransform.localScale, _targetScales[i], speed * Time.deltaTime);
                    
                    // Unity's vector inequality uses a small tolerance, so tiny float differences
                    // still count as arrived.
                    if (targetTransform.localScale != _targetScales[i])
                    {
                        _transformsFinished = false;
                    }
                    
                    break;
                }
            }
        }
    }

    /// <summary>
    /// If the transforms have already arrived, this call ends the animating state. Otherwise Update
    /// ends it once they arrive.
    /// </summary>
    public void AnimationFinished()
    {
        _animationFinished = true;

        if (_transformsFinished)
        {
            _isAnimating = false;
        }
    }
}
