/*
 * Drives a 2D platformer character. Update reads ground contact, counts coyote time and sets the
 * animator state and facing, while FixedUpdate moves the body with any platform it touches and
 * then applies ladder or run velocity. Jump presses and releases arrive as InputHandler events
 * hooked in OnEnable. Ladder trigger callbacks switch gravity off and on, and collision callbacks
 * swap touched colliders between ground and wall materials using the latest ground overlap. Die
 * and LevelCompleted clear _playing, after which Update only sets the end-of-game animator values.
 */
using System.Linq;
using Unity.Cinemachine;
using Unity.Collections;
using UnityEngine;

public class PlayerMovementController : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float _moveSpeed = 5f;
    [SerializeField] private float _acceleration = 20f;
    [SerializeField] private float _deceleration = 35f;

    [Header("Jump")]
    [SerializeField] private float _jumpForce = 10f;
    /// <summary>
    /// Factor applied to upward speed when jump is released early. Releasing while rising at 8
    /// leaves 4.
    /// </summary>
    [SerializeField] private float _jumpCutMultiplier = 0.5f;
    [SerializeField] private float _coyoteTime = 0.1f;

    [SerializeField] private float _ladderSpeed = 3f;
    [SerializeField] private float _ladderJumpForce = 5f;
    [SerializeField] private float _ladderJumpVerticalForce = 3f;
    /// <summary>
    /// Horizontal speed given when steering off a ladder against the facing direction.
    /// </summary>
    [SerializeField] private float _ladderDetachSpeed = 3f;

    [Header("References")]
    [SerializeField] private Animator _animator;
    [SerializeField] private Collider2D _groundCheck;

    [Header("Ground")]
    [SerializeField] private LayerMask _groundLayer;
    [SerializeField] private PhysicsMaterial2D _groundMaterial;
    [SerializeField] private PhysicsMaterial2D _wallMaterial;

    [Header("Ladder")]
    [SerializeField] private LayerMask _ladderLayer;

    [Header("Death")]
    [SerializeField] private GameObject[] _deathBodyParts;
    [SerializeField] private float _partsSpread = 0.4f;
    [SerializeField] private float _velocityImpulse = 1.2f;

    /// <summary>
    /// Colliders on the ground layer that overlapped _groundCheck at the last CheckGround;
    /// GetPhysicsMaterial checks whether a touched collider is among them.
    /// </summary>
    private Collider2D[] _groundColliders;
    private bool _isGrounded;
    /// <summary>
    /// Ground state from the previous check, used to spot the airborne-to-grounded edge that calls
    /// Land.
    /// </summary>
    private bool _wasGrounded;
    /// <summary>
    /// True from a player jump until landing or release, so CancelJump cuts only those rises.
    /// </summary>
    private bool _isJumping;
    /// <summary>
    /// Refilled while grounded and counted down in the air; a jump is accepted while it is
    /// positive.
    /// </summary>
    private float _coyoteTimer = 0.1f;
    private bool _isOnLadder;
    private Collider2D _ladderCollider;
    private InputHandler _inputHandler;
    private Rigidbody2D _rigidbody;
    /// <summary>
    /// Platform set by the last collision entry; its movement delta is added to the player each
    /// physics step.
    /// </summary>
    private MovingPlatform _movingPlatform;

    [SerializeField] private Transform _frontStepParticlePoint;
    [SerializeField] private Transform _backStepParticlePoint;
    [SerializeField] private Transform _jumpParticlePoint;

    /// <summary>
    /// Cleared by Die and LevelCompleted to stop input-driven movement and normal animation.
    /// </summary>
    private bool _playing = true;

    private void Start()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _inputHandler = InputHandler.Instance;

        CheckGround();
        _wasGrounded = _isGrounded;
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so the handler may not be fetched yet.
        if (_inputHandler == null)
        {
            _inputHandler = InputHandler.Instance;
        }

        _inputHandler.JumpTriggered += Jump;
        _inputHandler.JumpCanceled += CancelJump;
    }

    private void OnDisable()
    {
        if (_inputHandler == null)
        {
            _inputHandler = InputHandler.Instance;
        }

        _inputHandler.JumpTriggered -= Jump;
        _inputHandler.JumpCanceled -= CancelJump;
    }

    public void SpawnFrontStepParticle()
    {
        // The particle is scaled to 0.6 of the player's scale, which also carries the facing sign.
        ParticlesController.Instance.PlayParticle(
            ParticlesController.ParticleType.Step,
            _frontStepParticlePoint.position,
            transform.localScale * 0.6f);

        SoundsController.Instance.PlaySound(Sound.Step, true, 0.9f, 1.1f);
    }

    public void SpawnBackStepParticle()
    {
        ParticlesController.Instance.PlayParticle(
            ParticlesController.ParticleType.Step,
            _backStepParticlePoint.position,
            transform.localScale);
    }

    public void SpawnJumpParticle()
    {
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Jump, _jumpParticlePoint.position);
        // The second burst is mirrored horizontally by the (-1, 1, 1) scale.
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Jump, _jumpParticlePoint.position, new Vector3(-1, 1, 1));
        SoundsController.Instance.PlaySound(Sound.Jump, true, 0.85f, 1.2f);
    }

    public void SpawnLadderSound()
    {
        SoundsController.Instance.PlaySound(Sound.LadderStep, true, 0.85f, 1.2f);
    }

    private void Update()
    {
        if (!_playing)
        {
            GameEndedAnimations();
            return;
        }

        CheckGround();
        UpdateTimers();
        UpdateAnimation();
        UpdateFlip();
    }

    private void UpdateTimers()
    {
        // The timer is held full while grounded. With 0.1 s, a player still gets about six 60 Hz
        // frames after walking off an edge to jump.
        if (_isGrounded)
        {
            _coyoteTimer = _coyoteTime;
            return;
        }

        _coyoteTimer -= Time.deltaTime;
    }

    private void FixedUpdate()
    {
        if (!_playing)
        {
            return;
        }

        MoveWithMovingPlatform();

        if (_isOnLadder)
        {
            MoveOnLadder();
            return;
        }

        Move();
    }

    private void Move()
    {
        float targetSpeed = _inputHandler.MoveInput.x * _moveSpeed;
        // Accelerate toward a nonzero target and decelerate toward zero. With a 0.02 s step, 20
        // adds 0.4 per step, so 0 to 5 takes 13 steps, and 35 removes 0.7, so 5 to 0 takes 8.
        float acceleration = Mathf.Abs(targetSpeed) > 0.01f ? _acceleration : _deceleration;

        float speedX = Mathf.MoveTowards(
            _rigidbody.linearVelocityX,
            targetSpeed,
            acceleration * Time.fixedDeltaTime
        );

        // Only x is steered; y is left to gravity and jumps.
        _rigidbody.linearVelocity = new Vector2(speedX, _rigidbody.linearVelocity.y);
    }

    private void MoveOnLadder()
    {
        float x = _inputHandler.MoveInput.x;
        float verticalInput = _inputHandler.MoveInput.y;

        // Horizontal input against the facing sign detaches the player. UpdateFlip doesn't turn
        // the player while on a ladder, so pressing toward the facing side does nothing here.
        if (Mathf.Abs(x) > 0.01f && Mathf.Sign(x) != Mathf.Sign(transform.localScale.x))
        {
            DetachFromLadder(x);
            return;
        }

        // Horizontal speed is pinned to 0 and vertical speed follows input directly, since the
        // ladder triggers have already set gravity to 0.
        _rigidbody.linearVelocity = new Vector2(0, verticalInput * _ladderSpeed);
    }

    private void DetachFromLadder(float direction)
    {
        _isOnLadder = false;
        _ladderCollider = null;
        // Restores the gravity that the ladder triggers set to 0.
        _rigidbody.gravityScale = 1;

        _rigidbody.linearVelocity = new Vector2(
            Mathf.Sign(direction) * _ladderDetachSpeed,
            0
        );
    }

    private void MoveWithMovingPlatform()
    {
        if (_movingPlatform == null)
        {
            return;
        }

        // The platform's delta is added to the transform directly, before this step's velocity is
        // set, so the player rides along.
        transform.position += (Vector3)_movingPlatform.MovementDelta;
    }

    public Transform Die()
    {
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Death, transform.position);
        SoundsController.Instance.PlaySound(Sound.Death, true, 0.9f, 1.1f);

        Transform head = null;

        // Each part spawns within ±_partsSpread of the player on both axes, with a random
        // rotation.
        for (int i = 0; i < _deathBodyParts.Length; i++)
        {
            GameObject spawnedPart = Instantiate(
                _deathBodyParts[i],
                transform.position + new Vector3(
                    Random.Range(-_partsSpread, _partsSpread),
                    Random.Range(-_partsSpread, _partsSpread)
                ),
                Quaternion.Euler(0, 0, Random.Range(0f, 360f))
            );

            // Instantiated objects keep the prefab name, so a part counts as the head when "head"
            // appears in any letter case. With several matches the last one wins, and with none,
            // null is returned.
            if (spawnedPart.name.ToLower().Contains("head"))
            {
                head = spawnedPart.transform;
            }

            // Every part prefab needs a Rigidbody2D, because the result is used without a check.
            Rigidbody2D partRigidbody = spawnedPart.GetComponent<Rigidbody2D>();

            // Each axis gets a random impulse of 0.5 to 1 times _velocityImpulse. Random.Range(0,
            // 2) yields 0 or 1, and *2-1 maps that to -1 or 1 for the sign. With 1.2, each axis
            // gets between 0.6 and 1.2.
            partRigidbody.AddForce(
                new Vector2(
                    _velocityImpulse * Random.Range(0.5f, 1f) * (Random.Range(0, 2) * 2 - 1),
                    _velocityImpulse * Random.Range(0.5f, 1f) * (Random.Range(0, 2) * 2 - 1)
                ),
                ForceMode2D.Impulse
            );

            // Parts inherit half of the player's velocity at death.
            partRigidbody.AddForce(
                _rigidbody.linearVelocity / 2,
                ForceMode2D.Impulse
            );

            // An upward kick of 2.5 × _velocityImpulse along the player's up is added, which is 3
            // with the default.
            partRigidbody.AddForce(
                transform.up * 2.5f * _velocityImpulse,
                ForceMode2D.Impulse
            );

            partRigidbody.AddTorque(Random.Range(-5f, 5f));
        }

        _playing = false;

        CameraShakeController.Instance.Shake(4f, 0.3f);

        CameraShakeController.Instance.GetComponent<CinemachineConfiner2D>().enabled = false;

        Debug.Log("die");
        GetComponentInChildren<SpriteRenderer>().enabled = false;
        // Hiding the sprite and taking the body out of simulation leaves only the spawned parts
        // visible and moving.
        _rigidbody.simulated = false;

        return head;
    }

    private void Jump()
    {
        // On a ladder, a jump always works, whatever the coyote timer holds.
        if (_isOnLadder)
        {
            JumpFromLadder();
            return;
        }

        if (_coyoteTimer <= 0)
        {
            return;
        }

        // Zeroing the timer spends the coyote window, so a second press can't jump again until a
        // grounded check refills it.
        _coyoteTimer = 0;
        _isGrounded = false;
        _isJumping = true;
        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, _jumpForce);
    }

    /// <summary>
    /// Launches whatever the ground state and spends the coyote window. It doesn't set _isJumping,
    /// so releasing jump cuts the launch only if an earlier player jump is still flagged.
    /// </summary>
    public void JumpPadJump(float jumpForce)
    {
        _coyoteTimer = 0;
        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, jumpForce);
        SoundsController.Instance.PlaySound(Sound.JumpPad, true, 0.9f, 1.1f);
    }

    private void JumpFromLadder()
    {
        // The jump goes away from the side the sprite faces. Facing right gives x =
        // -_ladderJumpForce, so (-5, 3) with the defaults.
        float ladderNormal = -Mathf.Sign(transform.localScale.x);

        _isOnLadder = false;
        _ladderCollider = null;
        _rigidbody.gravityScale = 1;

        _rigidbody.linearVelocity = new Vector2(
            Mathf.Sign(ladderNormal) * _ladderJumpForce,
            _ladderJumpVerticalForce
        );

        _isJumping = true;
    }

    private void CancelJump()
    {
        if (!_isJumping)
        {
            return;
        }

        // Only a rise is cut; releasing while falling just clears the flag.
        if (_rigidbody.linearVelocity.y > 0)
        {
            _rigidbody.linearVelocity = new Vector2(
                _rigidbody.linearVelocity.x,
                _rigidbody.linearVelocity.y * _jumpCutMultiplier
            );
        }

        _isJumping = false;
    }

    private void CheckGround()
    {
        ContactFilter2D filter = new ContactFilter2D();
        filter.SetLayerMask(_groundLayer);

        // The overlap is rebuilt every Update, so the ground state follows the check collider's
        // current contacts.
        _groundColliders = Physics2D.OverlapCollider(_groundCheck, filter, Allocator.Temp).ToArray();

        _isGrounded = _groundColliders.Length > 0;

        // Land fires on the first grounded check after being airborne. Since _wasGrounded starts
        // false, it also fires at Start if the player begins on the ground.
        if (_isGrounded && !_wasGrounded)
        {
            Land();
        }

        // Touching ground ends the jump, so a later release won't cut upward motion.
        if (_isGrounded)
        {
            _isJumping = false;
        }

        _wasGrounded = _isGrounded;
    }

    private void Land()
    {
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Land, _groundCheck.transform.position);
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Land, _groundCheck.transform.position, new Vector3(-1, 1, 1));
        SoundsController.Instance.PlaySound(Sound.Land, true, 0.9f, 1.1f);
    }

    public void LevelCompleted()
    {
        _playing = false;

        // Only horizontal speed is zeroed. The body stays simulated, so gravity still acts, but
        // FixedUpdate no longer applies movement.
        _rigidbody.linearVelocityX = 0;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.TryGetComponent(out MovingPlatform movingPlatform))
        {
            _movingPlatform = movingPlatform;
        }

        // The other collider's sharedMaterial is overwritten, so the chosen material applies to
        // every contact that collider has.
        other.collider.sharedMaterial = GetPhysicsMaterial(other.collider);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        other.collider.sharedMaterial = GetPhysicsMaterial(other.collider);
    }

    private PhysicsMaterial2D GetPhysicsMaterial(Collider2D collider)
    {
        // A touched collider counts as ground only if it was in the last ground overlap.
        // Everything else, walls and ceilings included, gets the wall material.
        if (_isGrounded && _groundColliders.Contains(collider))
        {
            return _groundMaterial;
        }

        return _wallMaterial;
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.TryGetComponent(out MovingPlatform movingPlatform))
        {
            // Leaving any MovingPlatform clears the stored one, even if it is a different
            // platform.
            _movingPlatform = null;
        }

        other.collider.sharedMaterial = _wallMaterial;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Layer mask test: layer n matches when bit 1 << n is set in the mask.
        if ((_ladderLayer.value & (1 << other.gameObject.layer)) == 0)
        {
            return;
        }

        if (_isOnLadder)
        {
            return;
        }

        _isOnLadder = true;
        _ladderCollider = other;

        // Gravity is turned off and velocity zeroed, so the player hangs on the ladder from the
        // moment of entry.
        _rigidbody.gravityScale = 0;
        _rigidbody.linearVelocity = Vector2.zero;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if ((_ladderLayer.value & (1 << other.gameObject.layer)) == 0)
        {
            return;
        }

        if (_isOnLadder)
        {
            return;
        }

        // While still inside a ladder trigger after jumping off, the player is re-grabbed only
        // once no longer rising, so the jump isn't caught at once. Unlike entry, velocity is kept
        // here, but MoveOnLadder overwrites it on the next physics step.
        if (_rigidbody.linearVelocityY > 0.01f)
        {
            return;
        }

        _isOnLadder = true;
        _ladderCollider = other;

        _rigidbody.gravityScale = 0;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if ((_ladderLayer.value & (1 << other.gameObject.layer)) == 0)
        {
            return;
        }

        // Releases only if currently latched, and restores gravity.
        if (!_isOnLadder)
        {
            return;
        }

        _isOnLadder = false;
        _ladderCollider = null;

        _rigidbody.gravityScale = 1;
    }

    private void UpdateAnimation()
    {
        if (_isOnLadder)
        {
            // On a ladder, State is 5 unless vertical input is below -0.01, in which case it is 4.
            // LadderVelocity carries the raw vertical input.
            if (_inputHandler.MoveInput.y >= -0.01f)
            {
                _animator.SetInteger("State", 5);
            }
            else if (_inputHandler.MoveInput.y < -0.01f)
            {
                _animator.SetInteger("State", 4);
            }

            _animator.SetFloat("LadderVelocity", _inputHandler.MoveInput.y);
            Debug.Log(_inputHandler.MoveInput.y.ToString() + "ladder speed");
            return;
        }

        if (!_isGrounded)
        {
            // In the air, State is 2 while rising faster than 0.01 and 3 otherwise. On the ground,
            // it is 1 with horizontal input and 0 without.
            if (_rigidbody.linearVelocity.y > 0.01f)
            {
                _animator.SetInteger("State", 2);
            }
            else
            {
                _animator.SetInteger("State", 3);
            }

            return;
        }

        if (Mathf.Abs(_inputHandler.MoveInput.x) > 0.01f)
        {
            _animator.SetInteger("State", 1);
        }
        else
        {
            _animator.SetInteger("State", 0);
        }
    }

    private void GameEndedAnimations()
    {
        if (_isOnLadder)
        {
            // On a ladder, only the ladder speed is zeroed, leaving State as it was last set.
            _animator.SetFloat("LadderVelocity", 0);
            return;
        }

        if (!_isGrounded)
        {
            _animator.SetInteger("State", 3);
            return;
        }

        _animator.SetInteger("State", 0);
    }

    private void UpdateFlip()
    {
        // With no input, the last facing is kept. On a ladder, facing is frozen so that
        // MoveOnLadder and JumpFromLadder can read it.
        if (Mathf.Abs(_inputHandler.MoveInput.x) < 0.01f)
        {
            return;
        }

        if (_isOnLadder)
        {
            return;
        }

        Vector3 scale = transform.localScale;
        // The sign comes from input and the size is kept: scale.x of 1.5 with left input becomes
        // -1.5.
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(_inputHandler.MoveInput.x);
        transform.localScale = scale;
    }
}
