/*
 * Keeps one PlayerPrefs string per level and action, under keys like Bindings_1_Jump, plus a
 * Bindings_1 flag that each save sets and HasSavedBindings checks. An unsaved action loads as an
 * empty string.
 */
using UnityEngine;

public class BindingSaveManager : SingletonBehaviour<BindingSaveManager>
{
    public bool HasSavedBindings(int levelId)
    {
        return PlayerPrefs.HasKey($"Bindings_{levelId}");
    }

    public string LoadBinding(int levelId, Binding binding)
    {
        return PlayerPrefs.GetString($"Bindings_{levelId}_{binding}", "");
    }

    public void SaveBinding(int levelId, Binding binding, string bindingPath)
    {
        PlayerPrefs.SetString($"Bindings_{levelId}_{binding}", bindingPath ?? "");
        PlayerPrefs.SetInt($"Bindings_{levelId}", 1);
    }
}
