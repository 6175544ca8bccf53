/*
 * Main prints each loaded scene's name, calls Start (register the scene builders, reset the
 * engine, load Menu) and then passes each input line to Do until the engine is quitting or input
 * runs out. Do maps one command onto handler calls on named objects, key states or frames, and
 * _hovered carries the hover target from one call to the next.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does the engine's part. It builds the scenes of the build list, runs the frames and stands in
// for the keyboard and mouse with the commands it reads from standard input, one a line.
public static class Game
{
    /// <summary>
    /// Last hover target, so the next hover can send it an exit before the new object gets its
    /// enter; null until the first hover.
    /// </summary>
    private static GameObject _hovered;

    public static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene " + scene.name);
        Start();

        string line;

        // ReadLine gives null at end of input, which ends the loop just as quitting does.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }

        if (!Engine.Quitting)
        {
            Application.Quit();
        }
    }

    public static void Start()
    {
        Scenes.Register();
        Engine.Reset();
        _hovered = null;
        Engine.LoadScene("Menu");
    }

    public static void Do(string line)
    {
        // Runs of spaces are dropped. A missing argument makes words[1] throw, and the catch below
        // prints the message.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    return;
                case "click":
                    Send<IPointerClickHandler>(Find(words[1]), handler => handler.OnPointerClick(new PointerEventData()));
                    break;
                case "hover":
                    GameObject target = Find(words[1]);
                    // The exit goes to the previous target first; on the first hover that target
                    // is null and Send does nothing.
                    Send<IPointerExitHandler>(_hovered, handler => handler.OnPointerExit(new PointerEventData()));
                    Send<IPointerEnterHandler>(_hovered = target, handler => handler.OnPointerEnter(new PointerEventData()));
                    break;
                case "drag":
                    GameObject dragged = Find(words[1]), dropTarget = Find(words[2]);
                    // One event object is shared by all four calls and carries the drop target's
                    // world position; the whole drag happens within a single frame.
                    PointerEventData eventData = new PointerEventData { pointerDrag = dragged, position = dropTarget.transform.position };
                    Send<IBeginDragHandler>(dragged, handler => handler.OnBeginDrag(eventData));
                    Send<IDragHandler>(dragged, handler => handler.OnDrag(eventData));
                    Send<IDropHandler>(dropTarget, handler => handler.OnDrop(eventData));
                    Send<IEndDragHandler>(dragged, handler => handler.OnEndDrag(eventData));
                    break;
                case "slide":
                    Find(words[1]).GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "hold":
                case "release":
                    Engine.Key(words[1], words[0] == "hold");
                    break;
                case "press":
                    // The key is down for exactly one frame; the frame at the end of Do then runs
                    // with it released.
                    Engine.Key(words[1], true);
                    Engine.Frame();
                    Engine.Key(words[1], false);
                    break;
                case "wait":
                    // Frames are seconds × 60, rounded: wait 1 runs 60 frames, and wait 0.005
                    // rounds 0.3 down to none. No extra frame follows.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return;
                case "show":
                    // Inspecting does not advance time, because show returns before the final
                    // frame.
                    GameObject shown = Engine.Find(words[1], true) ?? Find(words[1]);
                    Transform transform = shown.transform;
                    Console.WriteLine($"{shown.name} at {transform.position} scale {transform.localScale} rotation {transform.eulerAngles.z:0.0} active {shown.activeInHierarchy}");
                    return;
                case "quit":
                    Application.Quit();
                    return;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    return;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        Engine.Frame();
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Throws for unknown names, and Do's catch turns that into a printed message.
    /// </summary>
    private static GameObject Find(string name) => Engine.Find(name) ?? throw new ArgumentException("unknown object " + name);

    private static void Send<T>(GameObject target, Action<T> action)
    {
        // A null target gives an empty array, so nothing is sent; otherwise each matching
        // component is called in component order.
        foreach (T handler in target?.GetComponents<T>() ?? Array.Empty<T>())
        {
            action(handler);
        }
    }
}
