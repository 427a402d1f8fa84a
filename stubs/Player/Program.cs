// The Unity player's part and no more: puts GameManagerBehaviour in the scene, runs the frames
// (fixed updates at 1/64 s, Update, OnGUI, OnPostRender), feeds the input file, and prints the
// screen as text each time it changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using DawnOfMan;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = -1;
        List<string[]> inputs = new List<string[]>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--frames")
            {
                frames = int.Parse(args[i + 1]);
            }
            else if (args[i] == "--input")
            {
                foreach (string line in File.ReadAllLines(args[i + 1]))
                {
                    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 3)
                    {
                        inputs.Add(parts);
                    }
                }
            }
        }

        // Unity's user has a documents folder; FileHelperGeneric keeps the game's files there.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
        start();
        string screen = string.Empty;
        for (int frame = 0; (frames < 0 || frame < frames) && !Application.isQuitRequested; frame++)
        {
            runFrame(frame, inputs);

            StringBuilder text = new StringBuilder();
            foreach (GUI.DrawRecord record in GUI.Drawn)
            {
                text.AppendLine("  " + record + (record.Background == "ButtonActive" ? " pressed" : string.Empty)
                    + (record.Tooltip.Length > 0 ? " tooltip \"" + record.Tooltip + "\"" : string.Empty));
            }
            if (text.ToString() != screen)
            {
                screen = text.ToString();
                Console.Write("--- screen, frame " + frame + " (" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s)\n" + screen);
            }
        }
    }

    private static List<KeyCode> released = new List<KeyCode>();
    private static Dictionary<string, int> axisEnds = new Dictionary<string, int>();
    private static Vector2 mouse;
    private static int fixedFrames;

    /// <summary>
    /// Puts the scene's start behaviour in place; tests call it after EngineHost.reset().
    /// </summary>
    public static void start()
    {
        released.Clear();
        axisEnds.Clear();
        mouse = Vector2.zero;
        fixedFrames = 0;
        Time.fixedDeltaTime = 1f / 64f;
        new GameObject("GameManager").AddComponent<GameManagerBehaviour>();
    }

    /// <summary>
    /// One frame: the inputs given for it, fixed updates up to its time, Update, OnGUI and
    /// OnPostRender.
    /// </summary>
    public static void runFrame(int frame, List<string[]> inputs)
    {
        Time.frameCount = frame;
        Time.time = Time.unscaledTime = Time.realtimeSinceStartup = frame * Time.deltaTime;

        // Keys and clicks are held for one frame; axes for their count of frames.
        foreach (KeyCode key in released)
        {
            Input.setKey(key, false);
        }
        released.Clear();
        foreach (KeyValuePair<string, int> axis in axisEnds)
        {
            if (axis.Value == frame)
            {
                Input.setAxis(axis.Key, 0f);
            }
        }

        List<Event> events = new List<Event>();
        foreach (string[] input in inputs)
        {
            if (int.Parse(input[0]) != frame)
            {
                continue;
            }
            if (input[1] == "key")
            {
                KeyCode key = Enum.Parse<KeyCode>(input[2]);
                Input.setKey(key, true);
                released.Add(key);
                events.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = mouse });
            }
            else if (input[1] == "click" || input[1] == "mouse")
            {
                // GUI coordinates run down from the top, Input's up from the bottom.
                mouse = new Vector2(number(input[2]), number(input[3]));
                Input.mousePosition = new Vector3(mouse.x, Screen.height - mouse.y, 0f);
                if (input[1] == "click")
                {
                    Input.setMouseButton(0, true);
                    released.Add(KeyCode.Mouse0);
                }
                events.Add(new Event { type = input[1] == "click" ? EventType.MouseDown : EventType.MouseMove, mousePosition = mouse });
            }
            else if (input[1] == "axis")
            {
                Input.setAxis(input[2], number(input[3]));
                axisEnds[input[2]] = frame + int.Parse(input[4]);
            }
        }

        while (fixedFrames * Time.fixedDeltaTime <= Time.time)
        {
            Time.fixedTime = fixedFrames++ * Time.fixedDeltaTime;
            EngineHost.sendMessage("FixedUpdate");
        }
        EngineHost.sendMessage("Update");

        GUI.beginPass();
        onGui(new Event { type = EventType.Layout, mousePosition = mouse });
        foreach (Event e in events)
        {
            onGui(e);
        }
        GUI.clearDrawn();
        onGui(new Event { type = EventType.Repaint, mousePosition = mouse });
        EngineHost.sendMessage("OnPostRender");
        Input.endFrame();
    }

    private static void onGui(Event e)
    {
        Event.current = e;
        EngineHost.sendMessage("OnGUI");
    }

    private static float number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
