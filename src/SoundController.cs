/*
 * Plays clips through pools of audio sources, picking the first idle source, and does nothing when
 * the stored sound setting is 0. Each Sounds value is cast to int and used to index the serialized
 * clip array.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public enum Sounds
    {
        BUTTON,
        BALL_HIT,
        COLOR_CHANGE,
        COLLECT,
        PERFECT2,
        TILE_EFFECT_GROW,
        SCORE,
        FAIL,
        FAIL_GAMEOVER,
        STARTUP,
        PERFECT,
        CLOCK,
        BUTTON_FEATURE,
        COMPLETE,
        FIREWORK,
        NEGATIVE,
        CHALLENGE_COMPLETE
    }

    public AudioSource[] players;
    public AudioSource[] pitchPlayers;
    /// <summary>
    /// Clips must follow the order of Sounds, since each enum value's integer is its index here.
    /// </summary>
    [SerializeField]
    private AudioClip[] sounds;

    public void Play(Sounds sound,float vol = 1)
    {
        Play(sounds[(int)sound], vol);
    }

    public void Play(AudioClip sound, float vol = 1)
    {
        if (Storage.sound == 0)
        {
            return;
        }

        // If every source is busy, the clip is layered onto the first one through PlayOneShot.
        AudioSource player = players[0];
        for (int i = 0; i < players.Length; i++)
        {
            if (!players[i].isPlaying)
            {
                player = players[i];
                break;
            }
        }
        player.PlayOneShot(sound, vol);
    }

    public void PlayPitch(Sounds sound, float pitch, float vol = 1)
    {
        PlayPitch(sounds[(int)sound], pitch, vol);
    }

    public void PlayPitch(AudioClip sound, float pitch, float vol = 1)
    {
        if (Storage.sound == 0)
        {
            return;
        }

        AudioSource player = pitchPlayers[0];
        for (int i = 0; i < pitchPlayers.Length; i++)
        {
            if (!pitchPlayers[i].isPlaying)
            {
                player = pitchPlayers[i];
                break;
            }
        }

        // The pitch stays set on this source for anything it plays later.
        player.pitch = pitch;
        player.PlayOneShot(sound, vol);
    }
}
