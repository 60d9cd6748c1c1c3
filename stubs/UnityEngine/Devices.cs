// Stand-in for the Unity engine (not rebuilt here): the device and its services. The stand-in device
// is an Android phone with a 1080 x 1920 screen; what it is asked to do (a sound, a vibration, a
// link, a score, the leaderboard) it writes as one line through Host.Say.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, Android }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Android phone";
    }

    public static class Handheld
    {
        public static void Vibrate() => Host.Say("vibrate");
    }

    /// <summary>Kept in memory and, where the environment variable PLAYERPREFS names a file, read
    /// from it at start and written to it on each change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static readonly string file = Environment.GetEnvironmentVariable("PLAYERPREFS");

        static PlayerPrefs()
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] part = line.Split('\t', 3);
                if (part.Length < 3) continue;
                values[part[1]] = part[0] == "int" ? int.Parse(part[2]) : part[2];
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            values.Clear();
            Write();
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            Write();
        }

        static void Write()
        {
            if (!string.IsNullOrEmpty(file))
                File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "int" : "string") + "\t" + kv.Key + "\t" + kv.Value));
        }
    }

    public class AudioClip : Object
    {
        public float length = 0.5f;
    }

    /// <summary>Busy for the clip's length after PlayOneShot.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        float busyUntil;
        public bool isPlaying => Time.time < busyUntil;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Host.Say($"sound {clip?.name} pitch {pitch:0.##} volume {volumeScale:0.##}");
            if (clip != null) busyUntil = Math.Max(busyUntil, Time.time + clip.length / pitch);
        }
    }

    /// <summary>Reaches the platform that a plug-in made active (ScoresController activates Play
    /// Games before its first call).</summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    /// <summary>The Java bridge: each object is the text of the Java expression that made it, and a
    /// call on one writes what it was asked, so the link that an activity is asked to view is read.</summary>
    public class AndroidJavaObject
    {
        protected readonly string text;
        public AndroidJavaObject(string className, params object[] args)
        {
            text = args.Length == 0 ? className : className + "(" + string.Join(", ", args) + ")";
        }
        public void Call(string methodName, params object[] args) => Host.Say($"android: {text}.{methodName}({string.Join(", ", args)})");
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(text + "." + fieldName);
        public override string ToString() => text;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(text + "." + methodName, args);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}
