/*
 * Moves the platform back and forth between two points at constant speed on the physics step,
 * pausing at each end. It also publishes how far it moved during that step.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    /// <summary>
    /// This is reset to zero every step, so it stays zero while the platform waits. For example,
    /// speed 2 with a 0.02 s step gives a length of 0.04 while moving.
    /// </summary>
    public Vector2 MovementDelta { get; private set; }

    [Header("Movement")]
    [SerializeField] private float _speed = 2f;
    [SerializeField] private float _waitTime = 0.5f;

    [Header("References")]
    [SerializeField] private Transform _startPoint;
    [SerializeField] private Transform _endPoint;

    private Vector2 _startPosition;
    private Vector2 _endPosition;
    private Vector2 _targetPosition;
    private float _waitTimer;

    private bool _movingToEnd = true;

    private void Awake()
    {
        // Endpoint positions are copied once, so moving the point objects later has no effect.
        _startPosition = _startPoint.position;
        _endPosition = _endPoint.position;
        _targetPosition = _endPosition;
        
        transform.position = _startPosition;
    }

    private void FixedUpdate()
    {
        MovementDelta = Vector2.zero;

        // While waiting, the platform stays put and MovementDelta stays zero.
        if (_waitTimer > 0f)
        {
            _waitTimer -= Time.fixedDeltaTime;
            return;
        }

        Vector2 currentPos = transform.position;
        Vector2 newPos = Vector2.MoveTowards(currentPos, _targetPosition, _speed * Time.fixedDeltaTime);
        
        MovementDelta = newPos - currentPos;
        transform.position = newPos;

        // MoveTowards lands exactly on the target once it is within reach. When that happens, the
        // platform waits for _waitTime and swaps its goal to the other end.
        if (newPos == _targetPosition)
        {
            _waitTimer = _waitTime;
            _movingToEnd = !_movingToEnd;
            _targetPosition = _movingToEnd ? _endPosition : _startPosition;
        }
    }
}
