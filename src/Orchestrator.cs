/*
 * Runs a level. It tracks the binding slots, restores bindings saved for this level, and either
 * starts at once or shows a start panel until the player starts. Starting saves the bindings,
 * spawns the player and aims the Cinemachine camera at it. A death trigger ends the run with a
 * camera zoom and restarts the scene after a delay. The level-complete trigger records completion
 * and loads the next level, or the game-complete screen if building or loading that level throws.
 */
using System.Collections;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class Orchestrator : MonoBehaviour
{
    [HideInInspector] 
    public void SetBindingSlots(BindingSlot[] bindingSlots)
    {
        // Only the array is swapped. Listeners are attached in Awake, so slots assigned after
        // Awake get none.
        _allBindings = bindingSlots;
    }
    
    [Header("All Bindings")]
    [SerializeField] private BindingSlot[] _allBindings;
    
    [Space(8)]
    [Header("UI")]
    [SerializeField] private GameObject _gameStartPanel;
    [SerializeField] private GameObject _forceGameStartPopup;
    
    [Space(10)]
    [Header("Prefabs")]
    [SerializeField] private GameObject _player;
    
    [Space(10)]
    [Header("Objects Links")]
    [SerializeField] private LevelCompletedTrigger _levelCompletedTrigger;

    [Space(10)]
    [Header("Parameters")]
    [SerializeField] private Vector2 _playerSpawnPos;

    [Space(10)]
    [Header("Camera")]
    [SerializeField] private CinemachineCamera _cinemachineCamera;

    [Space(10)]
    [Header("Death")]
    [SerializeField] private float _deathDuration = 1.5f;

    [Space(10)] 
    [Header("Events")] 
    [SerializeField] private UnityEvent _onLevelCompleted;
    
    private GameObject _cachedPlayer;

    /// <summary>
    /// There is one flag per slot, in _allBindings order, and it is indexed by the ids captured in
    /// Awake.
    /// </summary>
    private bool[] _bindingsApplied;
    private bool _allSet;

    private SceneController _sceneController;
    
    /// <summary>
    /// This guard makes sure several death triggers in one run start only one death sequence.
    /// </summary>
    private bool _gameEnded = false;

    private void Awake()
    {
        for (int i = 0; i < _allBindings.Length; i++)
        {
            // Copying i into id gives each lambda its own index, so each listener reports its own
            // slot.
            int id = i;
            _allBindings[i].OnBindingApplied.AddListener(() => BindingApplied(id));
        }
    }
    
    private void Start()
    {
        _levelCompletedTrigger.OnLevelCompleted.AddListener(CompleteLevel);

        // Inactive death triggers are included too, so hazards that are enabled later still report
        // deaths.
        foreach (DeathTrigger deathTrigger in FindObjectsByType<DeathTrigger>(FindObjectsInactive.Include))
        {
            deathTrigger.OnDeath.AddListener(Die);
        }
        
        // The camera stays off until there is a spawned player to track.
        _cinemachineCamera.enabled = false;
        _bindingsApplied = new bool[_allBindings.Length];
        _sceneController = SceneController.Instance;
        
        LoadSavedBindings();

        // A restart with saved bindings skips the setup panel and spawns the player immediately.
        if (_sceneController.NextLevelStartMode == LevelStartMode.UseSavedBindings)
        {
            StartGame();
        }
        else
        {
            _gameStartPanel.SetActive(true);
            _forceGameStartPopup.SetActive(false);
        }
    }
    
    private void LoadSavedBindings()
    {
        // The level number comes from the scene name, so "Level3" gives 3. A name with no number
        // left makes int.Parse throw.
        int levelId = int.Parse(_sceneController.CurrentSceneName.Replace("Level", ""));

        if (!BindingSaveManager.Instance.HasSavedBindings(levelId))
        {
            return;
        }
        
        // Only active buttons are candidates when restoring a saved binding.
        KeyButton[] availableButtons = FindObjectsByType<KeyButton>(FindObjectsInactive.Exclude);
        
        foreach (BindingSlot slot in _allBindings)
        {
            string savedBindingPath = BindingSaveManager.Instance.LoadBinding(levelId, slot.Action);
            
            if (string.IsNullOrEmpty(savedBindingPath))
            {
                continue;
            }
            
            // The first button whose BindingPath equals the saved path is bound to the slot. A
            // slot with no matching button is left unchanged.
            foreach (KeyButton button in availableButtons)
            {
                if (button.BindingPath != savedBindingPath)
                {
                    continue;
                }
                slot.SetBinding(button);
                break;
            }
        }
    }

    private void BindingApplied(int id)
    {
        _bindingsApplied[id] = true;
        
        // The loop stops at the first false flag, so all stays true only when every flag is true,
        // or when there are no slots.
        bool all = true;
        
        foreach (var applied in _bindingsApplied)
        {
            all = applied;
            
            if (!all)
            {
                break;
            }
        }

        if (all)
        {
            // Nothing here clears _allSet, so once every slot has been applied, TryStart starts
            // directly.
            _allSet = true;
        }
    }

    private void StartGame()
    {
        // Saving first means these bindings are the ones a later UseSavedBindings restart loads.
        SaveCurrentBindings();

        _gameStartPanel.SetActive(false);
        _forceGameStartPopup.SetActive(false);
        
        _cachedPlayer = Instantiate(_player, _playerSpawnPos, Quaternion.identity);
        
        _cinemachineCamera.enabled = true;
        // The camera tracks the spawned prefab's child named CameraTarget, not the player root.
        _cinemachineCamera.Target.TrackingTarget = _cachedPlayer.transform.Find("CameraTarget");

        // This listener is how a later level completion reaches the spawned player.
        _onLevelCompleted.AddListener(_cachedPlayer.GetComponent<PlayerMovementController>().LevelCompleted);
    }
    
    private void SaveCurrentBindings()
    {
        int levelId = int.Parse(_sceneController.CurrentSceneName.Replace("Level", ""));

        foreach (BindingSlot slot in _allBindings)
        {
            BindingSaveManager.Instance.SaveBinding(levelId, slot.Action, slot.BindingPath);
        }
    }

    public void TryStart()
    {
        // Unless every slot has reported a binding, a popup appears. ForceGameStart starts anyway,
        // and CancelGameStart hides the popup.
        if (_allSet)
        {
            StartGame();
            return;
        }
        
        _forceGameStartPopup.SetActive(true);
    }

    public void CancelGameStart()
    {
        _forceGameStartPopup.SetActive(false);
    }
    
    public void ForceGameStart()
    {
        StartGame();
    }
    
    public void Die()
    {
        if (_gameEnded)
        {
            return;
        }

        _gameEnded = true;

        CinemachinePositionComposer composer = _cinemachineCamera.GetComponent<CinemachinePositionComposer>();
        // Clearing the offset centres the camera on what it tracks.
        composer.TargetOffset = Vector3.zero;
        
        StartCoroutine(DeathSequence());
    }

    private IEnumerator DeathSequence()
    {
        // The player's Die returns the transform the camera should watch during the death
        // sequence.
        Transform deathVisual = _cachedPlayer.GetComponent<PlayerMovementController>().Die();

        SetDeathCameraTarget(deathVisual); 

        yield return new WaitForSeconds(_deathDuration);
        
        // After the delay, the level restarts with the binding setup shown.
        SceneController.Instance.RestartScene(LevelStartMode.ConfigureBindings);
    }

    private void SetDeathCameraTarget(Transform target)
    {
        _cinemachineCamera.Target.TrackingTarget = target;

        CinemachinePositionComposer composer = _cinemachineCamera.GetComponent<CinemachinePositionComposer>();
        
        //Start Damping from current value
        StartCoroutine(DoDamping());
        
        IEnumerator DoDamping()
        {
            // Damping and zoom are captured at the moment of death. Over 0.5 s they ease to zero
            // damping and orthographic size 1.5. At timer 0.5, for example, damping is half its
            // starting value.
            float startDamping = composer.Damping.x;
            float startZoom = _cinemachineCamera.Lens.OrthographicSize;
            float timer = 1f;

            while (timer > 0)
            {
                timer -= Time.deltaTime * 2;
                // Waiting a frame before applying means that once the timer goes below zero, Lerp
                // clamps. The final pass then sets size exactly 1.5 and damping zero.
                yield return null;
                composer.Damping = Vector3.one * Mathf.Lerp(0, startDamping, timer);
                _cinemachineCamera.Lens.OrthographicSize = Mathf.Lerp(1.5f, startZoom, timer);
            }
            
            composer.Damping = Vector3.zero;
        }
    }

    private void CompleteLevel()
    {
        int levelId = int.Parse(SceneController.Instance.CurrentSceneName.Replace("Level", ""));
        // Completion is stored per level under the key CompletedLevel_ plus the id, with value 1.
        PlayerPrefs.SetInt($"CompletedLevel_{levelId}", 1);
        PlayerPrefs.Save();

        _onLevelCompleted?.Invoke();
        StartCoroutine(LoadNextLevel());
    }

    private IEnumerator LoadNextLevel()
    {
        // Loading starts one second after completion.
        yield return new WaitForSeconds(1);
        
        string currentScene = _sceneController.CurrentSceneName;

        try
        {
            int id = int.Parse(currentScene.Replace("Level", ""));
            string nextScene = $"Level{id + 1}";

            // CurrentLevel only advances for ids below 10. Finishing Level9 stores 10, and
            // finishing Level10 stores nothing.
            if (id < 10)
            {
                PlayerPrefs.SetInt("CurrentLevel", id + 1);
            }
        
            _sceneController.LoadScene(nextScene);
        }
        catch
        {
            // Any exception from parsing or loading the next level sends play to the
            // GameCompleteScreen scene instead.
            _sceneController.LoadScene("GameCompleteScreen");
        }
    }
}
