/*
 * Drives the game from text commands on standard input and writes its reports to standard output.
 * Main loads scene 0, then dispatches each line by its first word. Input commands go through Set
 * and Hold. UI commands locate a component by GameObject name with Find, and each of them runs one
 * Engine.Frame so its effect is processed before the next line. Reading stops at end of input or
 * when Engine reports a quit request.
 */
using System;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays Unity's part: registers the build list, loads "Menu", runs the frame loop and takes typed
// commands, one a line. The save folder is the first argument.
public static class Program
{
    static TextWriter _screen;

    public static void Main(string[] args)
    {
        if (args.Length > 0) Application.persistentDataPath = args[0];
        _screen = Console.Out;
        // _screen keeps the real standard output. From here on, any other write to Console.Out
        // goes to standard error, which keeps the report lines separate.
        Console.SetOut(Console.Error);
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Run(10);
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // Rejoining with single spaces lets multi-word names such as Main Menu be typed
            // unquoted, but runs of spaces inside a name collapse to one.
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "hold": Hold(words[1], int.Parse(words[2])); break;
                case "press": Hold(words[1], 1); break;
                case "down": Set(words[1], true); break;
                case "up": Set(words[1], false); break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                    Hold("Mouse0", 1);
                    break;
                case "click":
                    var button = Find<Button>(rest);
                    // A missing or non-interactable button is not clicked, but a frame still runs.
                    if (button != null && button.interactable) button.onClick.Invoke();
                    Engine.Frame();
                    break;
                case "hover":
                    EventSystem.current.SetHovered(Find<Selectable>(rest)?.gameObject);
                    Engine.Frame();
                    break;
                case "select":
                    EventSystem.current.SetSelectedGameObject(Find<Selectable>(rest)?.gameObject);
                    Engine.Frame();
                    break;
                case "slider":
                    // All words but the last form the slider name, so 'slider MusicVolume 0.5'
                    // sets that slider to 0.5.
                    var slider = Find<Slider>(string.Join(" ", words.Skip(1).SkipLast(1)));
                    if (slider != null) slider.value = float.Parse(words[^1]);
                    Engine.Frame();
                    break;
                case "toggle":
                    var toggle = Find<Toggle>(rest);
                    if (toggle != null) toggle.isOn = !toggle.isOn;
                    Engine.Frame();
                    break;
                case "wait": Engine.Run(int.Parse(words[1])); break;
                case "show": Show(); break;
                default: _screen.WriteLine("? " + line); break;
            }
        }
        _screen.WriteLine(Engine.QuitRequested ? "[quit]" : "[end of input]");
    }

    // A KeyCode name is a key; any other name is a game pad control.
    static void Set(string name, bool down)
    {
        // Enum.TryParse also accepts a numeric string, so a bare number is taken as a key.
        if (Enum.TryParse(name, true, out KeyCode key)) Input.SetKey(key, down);
        else InputManager.ActiveDevice.SetControl(Enum.Parse<InputControlType>(name, true), down);
    }

    static void Hold(string name, int frames)
    {
        Set(name, true);
        Engine.Run(frames);
        Set(name, false);
        // The frame after the release lets the game see the control go up before the next command.
        Engine.Frame();
    }

    static T Find<T>(string name) where T : Component
    {
        // With duplicate names the first object found wins. A miss is reported and null is
        // returned, and every caller checks for null.
        var found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        if (found == null) _screen.WriteLine("no " + typeof(T).Name + " named " + name);
        return found;
    }

    // What the screen shows: the texts inside the camera's view, the selection and the player.
    static void Show()
    {
        _screen.WriteLine("[" + SceneManager.GetActiveScene().name + "]");
        var camera = Camera.main;
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Vector3 p = text.transform.position - camera.transform.position;
            // Skips texts that are disabled, empty, zero-width, or more than 9.5 units sideways or
            // 5.5 units up or down from the camera. Labels on panels parked 20 units away are
            // therefore not listed.
            if (!text.enabled || text.text == "" || text.transform.lossyScale.x == 0 || Math.Abs(p.x) > 9.5f || Math.Abs(p.y) > 5.5f) continue;
            _screen.WriteLine("  " + text.name + ": " + text.text);
        }
        var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        if (selected != null) _screen.WriteLine("  selected: " + selected.name);
        if (CharacterController.instance) _screen.WriteLine("  player: " + CharacterController.instance.transform.position);
    }
}
