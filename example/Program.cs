// The host program: it plays Unity's part. It loads the scene (Scene.cs), then runs the engine
// stand-in's frame loop on commands typed one a line until the input ends:
//   frames N     run N frames (60 a second)
//   click NAME   tap the active button of that name
//   press X      touch the screen at X, a fraction of its width; move X drags; release lifts
//   show         print what the screen shows
// An optional first argument seeds Random, so a session can be repeated.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Scene.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "frames": Host.Frames(int.Parse(arg)); break;
                case "click": if (!Host.Click(arg)) Console.WriteLine("no active button " + arg); break;
                case "press": Host.Press(float.Parse(arg)); break;
                case "move": Host.Move(float.Parse(arg)); break;
                case "release": Host.Release(); break;
                case "show": Show(); break;
                default: Console.WriteLine("commands: frames N, click NAME, press X, move X, release, show"); break;
            }
        }
    }

    /// <summary>The active canvases, panels, buttons, icons and texts, the background, the ball, and
    /// the next stairs.</summary>
    static void Show()
    {
        Canvas[] canvases = Host.Active<Canvas>().ToArray();
        Console.WriteLine("screens: " + string.Join(", ", canvases.Select(c => c.name)));
        Console.WriteLine("panels: " + string.Join(", ", canvases.SelectMany(c => c.transform.Cast<Transform>())
            .Where(t => t.gameObject.activeSelf && t.GetComponent<Selectable>() == null && t.GetComponent<Text>() == null).Select(t => t.name)));
        Console.WriteLine("buttons: " + string.Join(", ", Host.Active<Selectable>().Where(s => s.interactable).Select(s => s.name)));
        Console.WriteLine("icons: " + string.Join(", ", Host.Active<Image>().Where(i => i.GetComponent<Selectable>() == null
            && i.transform.parent != null && i.transform.parent.GetComponent<Selectable>() != null).Select(i => i.name + (i.sprite != null ? $" ({i.sprite.name})" : ""))));
        foreach (var texts in Host.Active<Text>().Where(t => t.text != "").GroupBy(t => t.name))
            Console.WriteLine($"text {texts.Key}: " + string.Join(" | ", texts.Select(t => t.text.Replace("\n", " "))));

        GameController game = GameController.instance;
        if (game == null) return;
        PlayerController player = game.player;
        Console.WriteLine("background " + player.cam.backgroundColor);
        Console.WriteLine($"ball {player.GetComponent<MeshFilter>().sharedMesh.name} at " + player.transform.position + (player.GetComponent<MeshRenderer>().enabled ? "" : ", burst"));
        int first = game.stairs.IndexOf(game.stairToCheck);
        for (int i = first; i >= 0 && i < Math.Min(first + 4, game.stairs.Count); i++)
        {
            GameObject stair = game.stairs[i];
            if (!stair.activeSelf) continue;
            StairController controller = stair.GetComponent<StairController>();
            float x = stair.transform.position.x;
            string spikes = string.Join(" ", Scene.Spikes(stair.transform).Select(t => $"{t.position.z:0.#}"));
            string rubies = string.Join(" ", Host.Active<BoxCollider>().Where(c => c.CompareTag("Score") && Math.Abs(c.transform.position.x - x) < 0.5f).Select(c => $"{c.transform.position.z:0.#}"));
            string perfect = controller.perfect.activeSelf ? $"{controller.perfect.transform.position.z:0.#}" : "-";
            Console.WriteLine($"stair at x {x:0.#}: perfect z {perfect}, spikes z {(spikes == "" ? "-" : spikes)}, rubies z {(rubies == "" ? "-" : rubies)}{(controller.IsFinish() ? ", finish" : "")}");
        }
    }
}
