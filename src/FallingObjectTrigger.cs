/*
 * The first time the player enters this trigger, the referenced object starts falling toward the
 * target with constant acceleration. Once the object reaches the target, this trigger's own object
 * is destroyed.
 */
using UnityEngine;

public class FallingObjectTrigger : MonoBehaviour
{
    [HideInInspector]
    public Transform Object => _object;

    [HideInInspector]
    public Transform Target => _target;
    
    [Header("Movement")]
    [SerializeField] private float _acceleration = 20;
    
    [Header("References")]
    [SerializeField] private Transform _object;
    [SerializeField] private Transform _target;

    private bool _isFalling = false;
    private float _velocity = 0;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Later entries during a fall are ignored, so the velocity is not reset partway down.
        if (_isFalling)
        {
            return;
        }

        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }

        _velocity = 0;
        _isFalling = true;
    }

    private void Update()
    {
        if (!_isFalling)
        {
            return;   
        }

        // Speed grows linearly: with acceleration 20, after 0.5 s the object moves at 10 units per
        // second.
        _velocity += _acceleration * Time.deltaTime;

        Vector3 objectPosition = _object.position;

        // Within 0.01 units the object snaps onto the target. Destroy only takes effect after the
        // frame, so the MoveTowards below still runs, but the object is already at the target.
        if (Vector3.Distance(objectPosition, _target.position) < .01f)
        {
            _object.position = _target.position;
            _isFalling = false;
            
            Destroy(gameObject);
        }

        _object.position = Vector3.MoveTowards(objectPosition, _target.position, Time.deltaTime * _velocity);
    }
}
