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
        Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNIN", null);
        Environment.SetEnvironmentVariable("INSTALLED_APPS", null);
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

    /// <summary>The share of the way to its target that the ball eases each frame, and the highest
    /// target, ±6.</summary>
    const float Ease = 3.5f * 4 / 60, Edge = 6;

    /// <summary>Holds a touch and, once the next frame takes the ball past the low part of the
    /// stair it landed on, drags it onto the perfect mark of the stair to check, or, where the mark
    /// is out of reach before the landing, onto the spike-free slot nearest to the mark that it can
    /// still reach; on stair spikeAt, onto its nearest spike instead; for the given frames
    /// or until the run stops; each frame, after it has run.</summary>
    protected static void Steer(int frames, System.Action each = null, int spikeAt = -1)
    {
        Host.Press(0.5f);
        Host.Frame();
        float aim = 0;
        for (int i = 0; i < frames && Game.playing; i++)
        {
            Transform stair = Game.stairToCheck.transform;
            Vector3 ball = Game.player.transform.position;
            float step = Game.gameSpeed / 60;
            if (ball.x + step > stair.position.x - 1.8f)
                aim = Landing(stair, ball, (stair.position.x - 0.3f - ball.x) / step, Game.stairsPassed == spikeAt);
            // The drag that brings the ball to the aim in one frame, or as near as the edge allows.
            float target = Mathf.Clamp(ball.z + (aim - ball.z) / Ease, -Edge, Edge);
            Host.Move((Edge - target) / (2 * Edge));
            Host.Frame();
            each?.Invoke();
        }
        Host.Release();
        Host.Frame();
    }

    static float Landing(Transform stair, Vector3 ball, float frames, bool onSpike)
    {
        float left = Mathf.Pow(1 - Ease, Mathf.Max(1, frames));
        System.Func<float, float, bool> reaches = (z, margin) =>
            z - margin < Edge + (ball.z - Edge) * left && z + margin > -Edge + (ball.z + Edge) * left;
        var spikes = Scene.Spikes(stair).Select(c => c.position.z).ToList();
        if (onSpike && spikes.Count > 0)
            return spikes.OrderBy(spike => Mathf.Abs(spike - ball.z)).First();
        GameObject perfect = stair.GetComponent<StairController>().perfect;
        float mark = perfect.activeSelf ? perfect.transform.position.z : 0;
        if (perfect.activeSelf && reaches(mark, 0.4f))
            return mark;
        var free = Enumerable.Range(-2, 5).Select(slot => stair.position.z + slot * 2)
            .Where(slot => spikes.All(spike => Mathf.Abs(spike - slot) > 1)).ToList();
        var reachable = free.Where(slot => reaches(slot, 0.5f)).ToList();
        return reachable.Count > 0 ? reachable.OrderBy(slot => Mathf.Abs(slot - mark)).First()
            : free.OrderBy(slot => Mathf.Abs(slot - ball.z)).FirstOrDefault(mark);
    }
}
