/*
 * Runs the main menu: panel switching, level selection with unlock rules, and audio and picture
 * settings. Awake hooks each slider to a setter that reads the slider's current value. Start then
 * loads saved values with SetValueWithoutNotify and calls each setter once, so the values reach
 * MusicController, SoundsController and the URP ColorAdjustments override. Level progress lives in
 * PlayerPrefs: CurrentLevel holds the chosen 1-based level and CompletedLevel_N flags finished
 * ones. IsLevelUnlocked combines these with the "world.level" ids in _levelIds to decide which
 * buttons can be used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class MenuManager : MonoBehaviour
{
    [Header("Panels")]
    [SerializeField] private GameObject _mainPanel;
    [SerializeField] private GameObject _levelSelectPanel;
    [SerializeField] private GameObject _settingsPanel;
    [SerializeField] private GameObject _authorsPanel;

    [Header("Level Buttons")]
    [SerializeField] private Button[] _levelButtons;
    /// <summary>
    /// Parallel to _levelButtons by index; each entry is read as "world.level", e.g. "1.2", and
    /// IsLevelUnlocked expects an entry for every button index.
    /// </summary>
    [SerializeField] private string[] _levelIds;

    [SerializeField] private Color _selectedColor = Color.gold;
    [SerializeField] private Color _mainColor = Color.white;
    [SerializeField] private Color _lockedColor = Color.gray;

    [Header("Settings Sliders")]
    [SerializeField] private Slider _musicVolumeSlider;
    [SerializeField] private Slider _soundsVolumeSlider;
    [SerializeField] private Slider _masterVolumeSlider;

    [SerializeField] private Slider _brightnessSlider;
    [SerializeField] private Slider _contrastSlider;

    [Header("Volume")]
    [SerializeField] private VolumeProfile _volumeProfile;
    /// <summary>
    /// Stays null if the profile has no ColorAdjustments; brightness and contrast are then still
    /// saved but not applied.
    /// </summary>
    private ColorAdjustments _colorAdjustments;

    private int _currentLevel;

    private void Awake()
    {
        _volumeProfile.TryGet(out _colorAdjustments);

        // The slider argument is ignored; each setter reads the slider's value itself, so Start
        // and ResetSettings can call the setters directly.
        _musicVolumeSlider.onValueChanged.AddListener(_ => SetMusicVolume());
        _soundsVolumeSlider.onValueChanged.AddListener(_ => SetSoundVolume());
        _masterVolumeSlider.onValueChanged.AddListener(_ => SetMasterVolume());

        _brightnessSlider.onValueChanged.AddListener(_ => SetBrightness());
        _contrastSlider.onValueChanged.AddListener(_ => SetContrast());
    }

    private void Start()
    {
        _currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);
        UpdateLevelButtons();

        // The values are set without notify so that listeners don't fire here; the explicit calls
        // below apply each value exactly once.
        _musicVolumeSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat("MusicVolume", 0.5f));
        _soundsVolumeSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat("SoundsVolume", 0.5f));
        _masterVolumeSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat("MasterVolume", 0.8f));

        _brightnessSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat("Brightness", 0f));
        _contrastSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat("Contrast", 0f));

        SetMusicVolume();
        SetSoundVolume();
        SetMasterVolume();

        SetBrightness();
        SetContrast();

        // Leaves only the main panel active, whatever the scene was saved with.
        Back();
    }

    public void ResetSettings()
    {
        // These defaults match the fallbacks Start passes to PlayerPrefs.
        _musicVolumeSlider.SetValueWithoutNotify(0.5f);
        _soundsVolumeSlider.SetValueWithoutNotify(0.5f);
        _masterVolumeSlider.SetValueWithoutNotify(0.8f);

        _brightnessSlider.SetValueWithoutNotify(0f);
        _contrastSlider.SetValueWithoutNotify(0f);

        SetMusicVolume();
        SetSoundVolume();
        SetMasterVolume();

        SetBrightness();
        SetContrast();
    }

    public void SelectLevel(int level)
    {
        // level is 1-based, while IsLevelUnlocked takes a 0-based button index, hence level - 1.
        if (level < 1 || level > _levelButtons.Length)
            return;

        if (!IsLevelUnlocked(level - 1))
            return;

        _currentLevel = level;
        PlayerPrefs.SetInt("CurrentLevel", _currentLevel);

        UpdateLevelButtons();
    }

    public void StartGame()
    {
        // The scene name is built from the level number, e.g. level 3 loads "Level3".
        SceneController.Instance.LoadScene("Level" + _currentLevel);
    }


    public void OpenLevelSelect()
    {
        _mainPanel.SetActive(false);
        _levelSelectPanel.SetActive(true);
        UpdateLevelButtons();
    }

    public void OpenSettings()
    {
        _mainPanel.SetActive(false);
        _settingsPanel.SetActive(true);
    }

    public void OpenAuthors()
    {
        _mainPanel.SetActive(false);
        _authorsPanel.SetActive(true);
    }

    public void Back()
    {
        _levelSelectPanel.SetActive(false);
        _settingsPanel.SetActive(false);
        _authorsPanel.SetActive(false);

        _mainPanel.SetActive(true);
    }

    public void CloseGame()
    {
        Application.Quit();
    }

    private void UpdateLevelButtons()
    {
        for (int i = 0; i < _levelButtons.Length; i++)
        {
            bool unlocked = IsLevelUnlocked(i);

            _levelButtons[i].interactable = unlocked;

            Image buttonImage = _levelButtons[i].GetComponent<Image>();

            // Locked takes priority over selected, so a saved CurrentLevel that is no longer
            // unlocked is not highlighted.
            if (!unlocked)
            {
                buttonImage.color = _lockedColor;
            }
            else if (i == _currentLevel - 1)
            {
                buttonImage.color = _selectedColor;
            }
            else
            {
                buttonImage.color = _mainColor;
            }
        }
    }

    private bool IsLevelUnlocked(int index)
    {
        // The first button is always available, with or without saved progress.
        if (index == 0)
            return true;

        // The level unlocks if any completed level counts as its immediate predecessor under
        // CanUnlock.
        for (int i = 0; i < _levelIds.Length; i++)
        {
            if (IsLevelCompleted(i) && CanUnlock(_levelIds[i], _levelIds[index]))
                return true;
        }

        return false;
    }

    private bool CanUnlock(string completedLevel, string targetLevel)
    {
        // Ids that don't split into exactly two integer parts make the pair fail instead of
        // throwing.
        string[] completed = completedLevel.Split('.');
        string[] target = targetLevel.Split('.');

        if (completed.Length != 2 || target.Length != 2)
            return false;

        if (!int.TryParse(completed[0], out int completedWorld) ||
            !int.TryParse(completed[1], out int completedLevelNumber) ||
            !int.TryParse(target[0], out int targetWorld) ||
            !int.TryParse(target[1], out int targetLevelNumber))
        {
            return false;
        }

        // Example: completing "1.3" unlocks "1.4" only.
        bool nextLevel = targetWorld == completedWorld &&
                         targetLevelNumber == completedLevelNumber + 1;

        // Completing any level of world N unlocks "N+1.1", e.g. "1.5" and also "1.1" both unlock
        // "2.1".
        bool nextWorld = targetWorld == completedWorld + 1 &&
                         targetLevelNumber == 1;

        return nextLevel || nextWorld;
    }

    private bool IsLevelCompleted(int index)
    {
        // Keys are 1-based: index 0 reads "CompletedLevel_1", and only a stored 1 counts as
        // completed.
        return PlayerPrefs.GetInt("CompletedLevel_" + (index + 1), 0) == 1;
    }

    private void SetMusicVolume()
    {
        float musicVolume = _musicVolumeSlider.value;

        MusicController.Instance.SetMusicVolume(musicVolume);
    }

    private void SetSoundVolume()
    {
        float soundsVolume = _soundsVolumeSlider.value;

        SoundsController.Instance.SetSoundsVolume(soundsVolume);
    }

    private void SetMasterVolume()
    {
        float masterVolume = _masterVolumeSlider.value;

        // Master volume goes to both controllers, since each one handles its own share of the
        // audio.
        MusicController.Instance.SetMasterVolume(masterVolume);
        SoundsController.Instance.SetMasterVolume(masterVolume);
    }

    private void SetBrightness()
    {
        float brightness = _brightnessSlider.value;

        // The value is saved before the null check, so it persists even when no ColorAdjustments
        // override exists.
        PlayerPrefs.SetFloat("Brightness", brightness);

        if (_colorAdjustments == null)
            return;

        // The brightness slider value is applied directly as post-exposure, in the same units.
        _colorAdjustments.postExposure.Override(brightness);
    }

    private void SetContrast()
    {
        float contrast = _contrastSlider.value;

        PlayerPrefs.SetFloat("Contrast", contrast);

        if (_colorAdjustments == null)
            return;

        _colorAdjustments.contrast.Override(contrast);
    }

    public void OpenLink(string url)
    {
        Application.OpenURL(url);
    }
}
