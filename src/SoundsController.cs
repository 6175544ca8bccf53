/*
 * Plays one-shot clips, picked by (int)sound, at sounds × master volume, with a pitch drawn
 * between minPitch and maxPitch or else 1. Both volumes start at 0, so shots play at volume 0
 * until both setters run. The MasterVolume key is shared with MusicController.
 */
using UnityEngine;

public class SoundsController : SingletonBehaviour<SoundsController>
{
    [Header("Clips (one for each Sound)")]
    [SerializeField] private AudioClip[] _clips;

    [Header("References")]
    [SerializeField] private AudioSource _audioSource;

    private float _soundsVolume;
    private float _masterVolume;

    public void PlaySound(Sound sound, bool randomPitch, float minPitch, float maxPitch)
    {
        _audioSource.pitch = randomPitch ? Random.Range(minPitch, maxPitch) : 1;
        _audioSource.PlayOneShot(_clips[(int)sound], _soundsVolume * _masterVolume);
    }

    public void SetSoundsVolume(float volume)
    {
        _soundsVolume = volume;
        PlayerPrefs.SetFloat("SoundsVolume", volume);
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;
        PlayerPrefs.SetFloat("MasterVolume", volume);
    }
}
