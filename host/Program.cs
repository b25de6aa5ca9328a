// The start program: opens the game on the menu scene and plays it on typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const string Help = "commands: wait S | mouse X Y | press NAME | release NAME | click NAME | hover NAME | leave NAME | select NAME N | look";

    public static void Main()
    {
        Scenes.Boot();
        Engine.Step();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null) Do(line);
    }

    /// <summary>Carries out one typed command.</summary>
    public static void Do(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(arg));
                break;
            case "mouse":
                string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(xy[0]), Number(xy[1]), 0));
                break;
            case "press":
            case "release":
                if (!Scenes.Actions.TryGetValue(arg, out var action)) { Console.WriteLine("no action " + arg); break; }
                if (words[0] == "press") action.Press(); else action.Release();
                break;
            case "click":
            case "hover":
            case "leave":
                GameObject target = Find(arg);
                if (target == null) { Console.WriteLine("no active object " + arg); break; }
                if (words[0] == "click") EventSystem.Click(target);
                else if (words[0] == "hover") EventSystem.Enter(target);
                else EventSystem.Exit(target);
                break;
            case "select":
                int split = arg.LastIndexOf(' ');
                var dropdown = split > 0 ? Find(arg.Substring(0, split))?.GetComponent<TMP_Dropdown>() : null;
                if (dropdown == null) { Console.WriteLine("no dropdown " + arg); break; }
                dropdown.value = int.Parse(arg.Substring(split + 1), CultureInfo.InvariantCulture);
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static GameObject Find(string name) => Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    /// <summary>A canvas group faded out to nothing hides what it holds.</summary>
    private static bool Visible(Transform t) => t == null || (t.GetComponent<CanvasGroup>()?.alpha ?? 1f) > 0f && Visible(t.parent);

    /// <summary>Prints the screen: the scene, texts, bars and every damageable thing.</summary>
    public static void Look()
    {
        var shown = Engine.SceneObjects.Where(g => g.activeInHierarchy && Visible(g.transform)).ToList();
        Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex + (Time.timeScale == 0 ? " (paused)" : ""));
        foreach (GameObject g in shown)
        {
            var text = g.GetComponent<TMP_Text>();
            if (text != null && !string.IsNullOrEmpty(text.text)) Console.WriteLine($"text {g.name}: \"{text.text.Replace("\n", "\\n")}\"");
            var image = g.GetComponent<Image>();
            if (image != null && g.name.EndsWith("Bar")) Console.WriteLine($"bar {g.name}: {image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)}");
            var target = g.GetComponent<IDamageable>();
            if (target == null) continue;
            object health = target is Portal ? Scenes.Portal.currentHealth : target.GetType().GetProperty("Health")?.GetValue(target);
            Color tint = g.GetComponentInChildren<SpriteRenderer>()?.color ?? Color.white;
            Console.WriteLine($"{g.name} at {(Vector2)g.transform.position} health {health}{(target.IsDead ? " dead" : "")}{(tint == Color.white ? "" : " tint " + tint)}");
        }
    }
}
