/*
 * Fades the camera noise amplitude linearly from intensity to zero over duration, then sets it to
 * exactly zero: intensity 2 over 0.5 s gives 1 with 0.25 s left. Overlapping shakes run side by
 * side, each writing the gain every frame.
 */
using System.Collections;
using Unity.Cinemachine;
using UnityEngine;

public class CameraShakeController : MonoBehaviour
{
    public static CameraShakeController Instance { get; private set; }

    private CinemachineBasicMultiChannelPerlin _noise;

    private void Awake()
    {
        Instance = this;
        _noise = GetComponent<CinemachineBasicMultiChannelPerlin>();
    }

    public void Shake(float intensity, float duration)
    {
        StartCoroutine(DoShake(intensity, duration));
    }

    private IEnumerator DoShake(float intensity, float duration)
    {
        for (float timer = duration; timer > 0; timer -= Time.deltaTime)
        {
            _noise.AmplitudeGain = intensity * timer / duration;
            yield return null;
        }

        _noise.AmplitudeGain = 0;
    }
}
