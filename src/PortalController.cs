/*
 * Links portals that share a channel. While the player is inside this portal's trigger, the
 * interact event runs Teleport, which finds another active portal on the same channel and moves
 * the player there. The handler is hooked on trigger entry and unhooked on exit, and Unactive
 * portals never hook it. A trail object spawned at the departure point is slid to the destination
 * by a coroutine, while particles and sound mark the jump. ApplyColor tints the sprite and
 * particles from the channel color at Start and whenever it is called again.
 */
using System.Collections;
using UnityEngine;

public class PortalController : MonoBehaviour
{
    [Header("Portal")]
    [SerializeField] private PortalChannel _channel = PortalChannel.Red;

    [Header("Visuals")]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private ParticleSystem _particleSystem;

    [Header("Teleport Trail")]
    [SerializeField] private GameObject _teleportTrailPrefab;
    [SerializeField] private float _trailDuration = 0.15f;

    private InputHandler _inputHandler;

    public PortalChannel Channel => _channel;

    private void Start()
    {
        _inputHandler = InputHandler.Instance;
        ApplyColor();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only the player's collider is handled; other objects entering the trigger are ignored.
        if (!other.gameObject.TryGetComponent(out PlayerMovementController _))
        {
            return;
        }

        if (_channel == PortalChannel.Unactive)
        {
            return;
        }

        // Teleport is bound only while the player overlaps, so pressing interact elsewhere does
        // nothing for this portal.
        _inputHandler.InteractTriggered += Teleport;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.gameObject.TryGetComponent(out PlayerMovementController _))
        {
            return;
        }

        // Skips the unhook if Start hasn't fetched the handler yet.
        if (_inputHandler == null)
        {
            return;
        }

        _inputHandler.InteractTriggered -= Teleport;
    }

    private void Teleport()
    {
        PortalController otherPortal = FindTargetPortal();
        Color clr = PortalChannelUtility.GetColor(_channel);

        if (otherPortal == null)
        {
            return;
        }

        // The player is found by tag rather than taken from the trigger callback.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
        {
            return;
        }

        Vector3 oldPosition = player.transform.position;
        Vector3 newPosition = otherPortal.transform.position;

        // The trail is created at the old position before the player moves.
        CreateTeleportTrail(oldPosition, newPosition, clr);
        player.transform.position = newPosition;
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Teleport, oldPosition, clr);
        SoundsController.Instance.PlaySound(Sound.Teleport, true, 0.9f, 1.1f);
    }

    private void CreateTeleportTrail(Vector3 oldPosition, Vector3 newPosition, Color trailColor)
    {
        GameObject trailObject = Instantiate(_teleportTrailPrefab, oldPosition, Quaternion.identity);
        TrailRenderer trail = trailObject.GetComponent<TrailRenderer>();

        if (trail == null)
        {
            return;
        }

        trail.startColor = trailColor;
        // Multiplying by (1, 1, 1, 0) keeps the RGB and zeroes alpha, so the trail fades out along
        // its length.
        trail.endColor = trailColor * new Color(1, 1, 1, 0);

        trail.emitting = true;
        StartCoroutine(MoveTeleportTrail(trail, oldPosition, newPosition));
    }

    private IEnumerator MoveTeleportTrail(TrailRenderer trail, Vector3 oldPosition, Vector3 newPosition)
    {
        float timer = 0f;

        while (timer < _trailDuration)
        {
            timer += Time.deltaTime;
            // t is elapsed time over duration: 0.075 s into 0.15 s puts the trail halfway.
            float t = Mathf.Clamp01(timer / _trailDuration);

            trail.transform.position = Vector3.Lerp(oldPosition, newPosition, t);

            yield return null;
        }

        // The final snap places the trail exactly at the destination before emission stops.
        trail.transform.position = newPosition;
        trail.emitting = false;
    }

    private PortalController FindTargetPortal()
    {
        // The search runs on every teleport, so portals enabled later are found. The first other
        // portal on the same channel wins.
        PortalController[] portals = FindObjectsByType<PortalController>(FindObjectsInactive.Exclude);

        foreach (PortalController portal in portals)
        {
            if (portal == this)
            {
                continue;
            }

            if (portal.Channel != _channel)
            {
                continue;
            }

            return portal;
        }

        return null;
    }

    public void ApplyColor()
    {
        Color portalColor = PortalChannelUtility.GetColor(_channel);

        if (_spriteRenderer != null)
        {
            _spriteRenderer.color = portalColor;
        }

        if (_particleSystem != null)
        {
            // MainModule is a struct handle that writes through to the particle system, so setting
            // it on the local copy takes effect.
            ParticleSystem.MainModule main = _particleSystem.main;
            main.startColor = portalColor;
        }
    }
}
