/*
 * Loops the assigned music from Start and sets its volume to music × master, storing each setting
 * in PlayerPrefs: 0.5 and 0.8 give 0.4. Both start at 0, so the volume stays 0 until both setters
 * have run.
 */
using UnityEngine;

public class MusicController : SingletonBehaviour<MusicController>
{
    [Header("References")]
    [SerializeField] private AudioSource _audioSource;

    private float _musicVolume;
    private float _masterVolume;

    private void Start()
    {
        _audioSource.loop = true;
        _audioSource.Play();
    }

    public void SetMusicVolume(float volume)
    {
        _musicVolume = volume;
        PlayerPrefs.SetFloat("MusicVolume", volume);
        UpdateVolume();
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;
        PlayerPrefs.SetFloat("MasterVolume", volume);
        UpdateVolume();
    }

    private void UpdateVolume()
    {
        _audioSource.volume = _musicVolume * _masterVolume;
    }
}
