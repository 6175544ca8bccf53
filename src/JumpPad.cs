/*
 * Launches any object with a PlayerMovementController that enters this trigger, passing it the
 * serialized jump force.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
    [Header("Jump")]
    [SerializeField] private float _jumpForce = 15f;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.TryGetComponent(out PlayerMovementController player))
        {
            player.JumpPadJump(_jumpForce);
        }
    }
}
