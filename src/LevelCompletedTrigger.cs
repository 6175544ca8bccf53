/*
 * When the player enters, it raises OnLevelCompleted, plays the level-complete particle at this
 * position, and then destroys its own object.
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelCompletedTrigger: MonoBehaviour
{
    [HideInInspector] public UnityEvent OnLevelCompleted;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            OnLevelCompleted?.Invoke();
            ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.LevelComplete, transform.position);
            
            Destroy(gameObject);
        }
    }
}
