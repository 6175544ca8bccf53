/*
 * Loads scenes by name and records the start mode for the next level; the mode survives the load
 * because the controller persists. LoadScene rejects scenes not in the build and resets the mode
 * to ConfigureBindings, while RestartScene reloads the active scene with the given mode.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : SingletonBehaviour<SceneController>
{
    public LevelStartMode NextLevelStartMode { get; private set; }

    public string CurrentSceneName => SceneManager.GetActiveScene().name;

    public void LoadScene(string sceneName)
    {
        if (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            throw new ArgumentException($"Scene {sceneName} is not in the build");
        }

        NextLevelStartMode = LevelStartMode.ConfigureBindings;
        SceneManager.LoadScene(sceneName);
    }

    public void RestartScene(LevelStartMode levelStartMode)
    {
        NextLevelStartMode = levelStartMode;
        SceneManager.LoadScene(CurrentSceneName);
    }
}
