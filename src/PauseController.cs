/*
 * Pauses and resumes play on the escape input by showing a panel and setting the time scale to
 * zero. It also offers restart and menu actions, each of which restores normal time before
 * changing scene.
 */
using UnityEngine;

public class PauseController : MonoBehaviour
{
    [SerializeField] private GameObject _pausePanel;

    private bool _isPaused;

    private InputHandler _inputHandler;
    private SceneController _sceneController;

    private void Start()
    {
        _inputHandler = InputHandler.Instance;
        _sceneController = SceneController.Instance;
        
        _pausePanel.SetActive(false);
        // Time scale is global and survives scene loads, so every scene start resets it to 1.
        Time.timeScale = 1f;
        
        _inputHandler.EscapeTriggered += TogglePause;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops escape presses from calling into this destroyed component.
        _inputHandler.EscapeTriggered -= TogglePause;
    }

    public void TogglePause()
    {
        if (_isPaused)
        {
            Resume();
            return;
        }
        
        Pause();
    }

    public void Pause()
    {
        _isPaused = true;
        _pausePanel.SetActive(true);
        // A time scale of zero makes deltaTime zero and stops physics steps, while Update keeps
        // running.
        Time.timeScale = 0f;
    }

    public void Resume()
    {
        _isPaused = false;
        _pausePanel.SetActive(false);
        Time.timeScale = 1f;
    }
    public void Restart()
    {
        Time.timeScale = 1f;
        // ConfigureBindings shows the binding setup again, whereas RestartSkipBindings starts
        // directly with the saved bindings.
        _sceneController.RestartScene(LevelStartMode.ConfigureBindings);
    }
    
    public void RestartSkipBindings()
    {
        Time.timeScale = 1f;
        _sceneController.RestartScene(LevelStartMode.UseSavedBindings);
    }

    public void GoToMenu()
    {
        Time.timeScale = 1f;
        _sceneController.LoadScene("Menu");
    }
}
