// The tests' player: loads the example's scene from empty PlayerPrefs and drives it as a player does.
// The scripts keep static state, so the tests run one at a time.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected Play()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        Scene.Load();
    }

    public void Dispose() => Assert.Empty(Host.errors);

    protected static GameController Game => GameController.instance;

    /// <summary>Launches and waits out the preloader.</summary>
    protected static void Launch() => Host.Frames(420);

    protected static void Click(string name) => Assert.True(Host.Click(name), "no active button " + name);
    protected static bool Shown(string name) => Host.Find(name).activeInHierarchy;
    protected static string Text(string name) => Host.Find(name).GetComponent<Text>().text;
    protected static bool Said(string line) => Host.said.Contains(line);
    protected static int Count(string line) => Host.said.Count(l => l == line);

    /// <summary>Holds a touch and drags the ball onto the perfect mark of the stair to check, once
    /// past the stair it landed on, for the given frames or until the run stops; each frame, after
    /// it has run.</summary>
    protected static void Steer(int frames, System.Action each = null)
    {
        Host.Press(0.5f);
        Host.Frame();
        float z = 0;
        for (int i = 0; i < frames && Game.playing; i++)
        {
            GameObject perfect = Game.stairToCheck.GetComponent<StairController>().perfect;
            if (Game.player.transform.position.x > Game.stairToCheck.transform.position.x - 1.7f)
                z = perfect.activeSelf ? perfect.transform.position.z : 0;
            Host.Move((6 - z) / 12);
            Host.Frame();
            each?.Invoke();
        }
        Host.Release();
        Host.Frame();
    }
}
