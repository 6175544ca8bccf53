/*
 * Keeps a separate target point ahead of the player on every physics step. It sits further ahead
 * while the player moves horizontally and closer while standing, so anything that follows the
 * point leads in the facing direction.
 */
using UnityEngine;

public class CameraTargetController: MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float _movementThreshold = .1f;

    [Header("References")]
    [SerializeField] private Transform _player;
    [SerializeField] private Transform _target;

    private Rigidbody2D _playerRigidbody;

    private void Awake()
    {
        _playerRigidbody = _player.GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        // Unparenting stops the player's movement from dragging the target along, so only the
        // easing in UpdateTarget moves it.
        _target.parent = null;
    }

    private void FixedUpdate()
    {
        UpdateTarget();
    }

    private void UpdateTarget()
    {
        bool movingHorizontally = Mathf.Abs(_playerRigidbody.linearVelocity.x) > _movementThreshold;
        // Facing comes from the sign of the horizontal scale, so a negative x scale counts as
        // facing left.
        bool facingRight = _player.localScale.x > 0;

        // Moving left gives -2.5 and standing while facing right gives 1.3.
        float targetX = movingHorizontally ?
            facingRight ? 2.5f : -2.5f :
            facingRight ? 1.3f : -1.3f;

        Vector3 targetPos = _player.position + Vector3.right * targetX;
        float dist = Vector2.Distance(_target.position, targetPos);

        // The step grows with distance: at dist 3 the limit is 10 * 4 = 40 units per second, so a
        // lagging target catches up faster.
        _target.position = Vector2.MoveTowards(_target.position, targetPos, Time.deltaTime * 10 * (dist + 1));
    }
}
