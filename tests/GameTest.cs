/*
 * Sets up each test on a freshly started game and gives the tests short helpers: text commands
 * passed to Game.Do, frame stepping through Engine.Frame, and lookups of scene objects and private
 * fields. The game, the console and the PlayerPrefs file are shared by every test, so the assembly
 * attribute makes the tests run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game from its menu with an empty world and no PlayerPrefs, and drives it with the
// start's own commands, as a player would.
public abstract class GameTest
{
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        // Deleting the file keeps one test's saved values out of the next. Restart does not delete
        // it, so values saved before a restart are still there after it.
        File.Delete("PlayerPrefs.txt");
        // The redirect comes before the start, so every sound and particle line the game logs
        // lands in Output.
        Console.SetOut(Output);
        Game.Start();
    }

    protected static string SceneName => SceneManager.GetActiveScene().name;

    protected static Transform Player => Find("Player(Clone)")?.transform;

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Game.Do(command);
        }
    }

    protected static void StartLevel(string keys = "a d w s space e")
    {
        Do("click Play");
        string[] slots = { "MoveLeft", "MoveRight", "MoveUp", "MoveDown", "Jump", "Interact" };
        // Keys fill the slots by position. A shorter list leaves the later slots unbound; for
        // example, five keys leave Interact empty.
        string[] paths = keys.Split(' ');

        for (int i = 0; i < paths.Length; i++)
        {
            Do($"drag {paths[i]} {slots[i]}");
        }

        Do("click Start");
    }

    protected static bool Until(Func<bool> condition, float seconds = 5)
    {
        // Counts 60 frames per second, so the default 5 s checks the condition before each of 300
        // frames and once more after the last.
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            if (condition())
            {
                return true;
            }

            Engine.Frame();
        }

        return condition();
    }

    protected static GameObject Find(string name) => Engine.Find(name, true);

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    /// <summary>
    /// Only a non-public instance field found on the object's runtime type can be read this way.
    /// </summary>
    protected static T Field<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected static void Restart()
    {
        Application.Quit();
        Game.Start();
    }
}
