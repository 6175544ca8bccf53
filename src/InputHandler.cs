/*
 * Turns bound control paths into movement and button events once per frame, in LateUpdate. Callers
 * register a path for each Binding with Bind, and every scene load wipes all of them, so bindings
 * must be made again after each load. Each frame the four move buttons become MoveInput, and jump,
 * interact and escape presses or releases raise events. Escape reads a fixed keyboard path and
 * needs no binding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;

public class InputHandler : SingletonBehaviour<InputHandler>
{
    private const string ESCAPE_PATH = "<Keyboard>/escape";

    public Vector2 MoveInput { get; private set; }

    public event Action JumpTriggered;
    public event Action JumpCanceled;
    public event Action InteractTriggered;
    public event Action EscapeTriggered;

    private readonly Dictionary<Binding, string> _bindingPaths = new Dictionary<Binding, string>();

    private void OnEnable()
    {
        SceneManager.sceneLoaded += ClearBindings;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= ClearBindings;
    }

    public void Bind(Binding action, string bindingPath)
    {
        _bindingPaths[action] = bindingPath;
    }

    /// <summary>
    /// Unity raises sceneLoaded after the new scene's Awake and OnEnable calls, so bindings made in
    /// those calls are lost here.
    /// </summary>
    private void ClearBindings(Scene scene, LoadSceneMode mode)
    {
        _bindingPaths.Clear();
    }

    private void LateUpdate()
    {
        // Opposite buttons cancel. Right alone gives x = 1, right and left together give 0, and a
        // diagonal has a length of about 1.41.
        MoveInput = new Vector2(
            GetValue(Binding.MoveRight) - GetValue(Binding.MoveLeft),
            GetValue(Binding.MoveUp) - GetValue(Binding.MoveDown)
        );

        if (GetControl(Binding.Jump)?.wasPressedThisFrame == true)
        {
            JumpTriggered?.Invoke();
        }

        if (GetControl(Binding.Jump)?.wasReleasedThisFrame == true)
        {
            JumpCanceled?.Invoke();
        }

        if (GetControl(Binding.Interact)?.wasPressedThisFrame == true)
        {
            InteractTriggered?.Invoke();
        }

        if ((InputSystem.FindControl(ESCAPE_PATH) as ButtonControl)?.wasPressedThisFrame == true)
        {
            EscapeTriggered?.Invoke();
        }
    }

    private float GetValue(Binding action)
    {
        return GetControl(action)?.isPressed == true ? 1 : 0;
    }

    private ButtonControl GetControl(Binding action)
    {
        if (!_bindingPaths.TryGetValue(action, out string bindingPath) || string.IsNullOrEmpty(bindingPath))
        {
            return null;
        }

        return InputSystem.FindControl(bindingPath) as ButtonControl;
    }
}
