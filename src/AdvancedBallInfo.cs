/*
 * Per-ball data component: a list of hit sound clips and a color for the dead state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvancedBallInfo : MonoBehaviour
{
    public List<AudioClip> hitSounds;
    public Color deadColor;
}
