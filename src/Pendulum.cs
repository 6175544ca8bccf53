/*
 * Swings the object about z. A timer runs from 1 down to -1 over _period seconds, and a tanh curve
 * maps it to an angle that lingers near the extremes. Each time the timer passes -1, it resets and
 * the swing direction flips.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour
{
    [HideInInspector]
    public float MaxAngle => _maxAngle;
    
    [Header("Movement")]
    [SerializeField] private float _maxAngle = 25;
    [SerializeField] private float _period = 2;
    [SerializeField] private float _curvature = 5;

    [SerializeField] private float _offset;

    private bool _direction;
    private float _timer;
    
    
    private void Start()
    {
        // For non-negative offsets this wraps into [-1, 1). For example, offset 1.5 gives 0.5 - 1
        // = -0.5.
        _timer = (_offset + 1) % 2 - 1;
    }

    private void Update()
    {
        _timer -= Time.deltaTime / _period;

        transform.rotation = Quaternion.Euler(0, 0, PendulumFunc(_timer) * _maxAngle * (_direction ? 1 : -1));

        if (_timer > -1)
        {
            return;
        }

        _timer = 1;
        _direction = !_direction;
    }

    private float PendulumFunc(float t)
    {
        // Dividing by tanh(curvature) makes the output exactly ±1 at t = ±1. With curvature 5, t =
        // 0.5 already gives about 0.99, so the swing is quick through the middle and slow at the
        // ends.
        return Tanh(t * _curvature) / Tanh(_curvature);
    }

    private float Tanh(float x)
    {
        // This computes tanh through the identity tanh(x) = 2 / (1 + e^(-2x)) - 1.
        return 2 / (1 + Mathf.Exp(-2 * x)) - 1;
    }
}
