// The start: does the engine's (the host's) part for the game. It registers the scenes
// (Scenes.cs), starts Main, runs the engine loop, reads typed commands from standard input and
// prints the screen.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        Start();
        Console.WriteLine(ScreenText());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Execute(line);
        }
        Stop();
    }

    /// <summary>The player's start: the build list is registered and Main opens.</summary>
    public static void Start()
    {
        Scenes.Register();
        EngineHost.Start();
        EngineHost.Frame();
        Settle();
    }

    /// <summary>The end of the process: every object is destroyed, as on quit.</summary>
    public static void Stop()
    {
        EngineHost.Reset();
    }

    public static void Execute(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        string command = w.Length > 0 ? w[0] : string.Empty;
        if (command == "tap" && n.Length == 2)
        {
            Touch(TouchPhase.Began, n[0], n[1]);
            Touch(TouchPhase.Ended, n[0], n[1]);
        }
        else if (command == "drag" && n.Length == 4)
        {
            Touch(TouchPhase.Began, n[0], n[1]);
            for (int i = 1; i <= 5; i++)
            {
                Touch(TouchPhase.Moved, n[0] + (n[2] - n[0]) * i / 5, n[1] + (n[3] - n[1]) * i / 5);
            }
            Touch(TouchPhase.Ended, n[2], n[3]);
        }
        else if (command == "press" && w.Length >= 2)
        {
            Button b = Active<Button>(w[1], w.Length > 2 ? (int)n[1] : 1);
            if (b != null && b.interactable)
            {
                b.onClick.Invoke();
            }
            else
            {
                Console.WriteLine(b == null ? "No active button " + w[1] : "Button " + w[1] + " is not interactable");
            }
            EngineHost.Frame();
        }
        else if (command == "toggle" && w.Length == 2)
        {
            Toggle t = Active<Toggle>(w[1], 1);
            if (t != null && t.interactable)
            {
                t.isOn = !t.isOn;
            }
            else
            {
                Console.WriteLine("No active toggle " + w[1]);
            }
            EngineHost.Frame();
        }
        else if (command == "key" && w.Length == 2 && w[1] == "escape")
        {
            Input.PressKey(KeyCode.Escape);
            EngineHost.Frame();
        }
        else if (command == "wait" && n.Length == 1)
        {
            EngineHost.Run(n[0]);
        }
        else if (command == "pause" || command == "resume")
        {
            EngineHost.Pause(command == "pause");
            EngineHost.Frame();
        }
        else if (command == "screen")
        {
            Console.WriteLine(ScreenText());
        }
        else
        {
            Console.WriteLine("Commands: tap X Y, drag X1 Y1 X2 Y2, press NAME [N], toggle NAME, key escape, wait SECONDS, pause, resume, screen, quit");
        }
        Settle();
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        Input.SetTouch(phase, x, y);
        EngineHost.Frame();
    }

    static T Active<T>(string name, int nth) where T : Component
    {
        return EngineHost.Objects.Where(o => o.activeInHierarchy && o.name == name && o.GetComponent<T>() != null)
            .Select(o => o.GetComponent<T>()).Skip(nth - 1).FirstOrDefault();
    }

    // Scene loads and web requests finish before the next command is read (ten seconds at most).
    static void Settle()
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (EngineHost.Busy && watch.ElapsedMilliseconds < 10000)
        {
            Thread.Sleep(5);
            EngineHost.Frame();
        }
    }

    /// <summary>What a player would see: texts, buttons, toggles, music and, in GameScene, the tiles.</summary>
    public static string ScreenText()
    {
        StringBuilder sb = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject o in EngineHost.Objects.Where(o => o.activeInHierarchy))
        {
            Text text = o.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0 && text.text.Length > 0)
            {
                sb.AppendLine("Text " + o.name + ": " + text.text);
            }
            Button button = o.GetComponent<Button>();
            if (button != null)
            {
                Image image = button.image;
                sb.AppendLine("Button " + o.name + (button.interactable ? string.Empty : " (not interactable)")
                    + (image.sprite != null ? " [" + image.sprite.name + "]" : string.Empty)
                    + (image.color.r < 1 ? " (dimmed)" : string.Empty));
            }
            Toggle toggle = o.GetComponent<Toggle>();
            if (toggle != null)
            {
                sb.AppendLine("Toggle " + o.name + ": " + (toggle.isOn ? "on" : "off"));
            }
            foreach (AudioSource source in o.GetComponents<AudioSource>().Where(a => a.enabled && a.clip != null))
            {
                sb.AppendLine("Music " + source.clip.name + ": " + (source.mute ? "off" : "on"));
            }
            Image picture = o.GetComponent<Image>();
            if (picture != null && button == null && picture.enabled && (picture.sprite != null || picture.fillAmount < 1))
            {
                sb.AppendLine("Image " + o.name + (picture.sprite != null ? " [" + picture.sprite.name + "]" : ": " + Mathf.RoundToInt(picture.fillAmount * 100) + "%"));
            }
        }
        BoardManager board = UnityEngine.Object.FindObjectOfType<BoardManager>();
        if (board != null)
        {
            foreach (Tile t in board.GetTiles().Where(t => !t.removed))
            {
                Vector3 p = Camera.main.WorldToScreenPoint(t.transform.position);
                Sprite sprite = t.GetComponentsInChildren<SpriteRenderer>()[1].sprite;
                Animator animator = t.GetComponent<Animator>();
                string anim = animator.LastTrigger;
                sb.AppendLine("Tile " + (sprite != null ? sprite.name : "none") + " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y)
                    + (t.IsSelectable() ? " free" : " blocked") + (animator.GetBool("Selectable") ? string.Empty : " (dimmed)")
                    + (anim == "Select" || anim == "Hint" ? " (" + anim + ")" : string.Empty));
            }
        }
        return sb.ToString().TrimEnd();
    }
}
