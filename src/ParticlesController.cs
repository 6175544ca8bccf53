/*
 * Spawns a copy of the prefab for a ParticleType at a position and optionally sets its scale or
 * start colour. It then plays the copy and schedules its destruction after _lifetime seconds.
 */
using UnityEngine;

public class ParticlesController : SingletonBehaviour<ParticlesController>
{
    public enum ParticleType
    {
        Step,
        Jump,
        Land,
        Death,
        Teleport,
        LevelComplete
    }

    [Header("Prefabs (one for each ParticleType)")]
    [SerializeField] private ParticleSystem[] _particlePrefabs;

    [Header("Parameters")]
    [SerializeField] private float _lifetime = 2f;

    public void PlayParticle(ParticleType type, Vector3 position)
    {
        Spawn(type, position).Play();
    }

    public void PlayParticle(ParticleType type, Vector3 position, Vector3 scale)
    {
        ParticleSystem particle = Spawn(type, position);
        particle.transform.localScale = scale;
        particle.Play();
    }

    public void PlayParticle(ParticleType type, Vector3 position, Color color)
    {
        ParticleSystem particle = Spawn(type, position);
        // MainModule is a struct whose setters write through to the particle system, so changing
        // the local copy still changes the colour.
        ParticleSystem.MainModule main = particle.main;
        main.startColor = color;
        particle.Play();
    }

    private ParticleSystem Spawn(ParticleType type, Vector3 position)
    {
        // The array is indexed by (int)type, so it needs one prefab per type in enum order; a
        // shorter array throws for the later types.
        ParticleSystem particle = Instantiate(_particlePrefabs[(int)type], position, Quaternion.identity);
        Destroy(particle.gameObject, _lifetime);

        return particle;
    }
}
