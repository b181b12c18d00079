// Stand-in for the LaserLine beam effect: plain, remembers that it was played.
using UnityEngine;

public class LaserLine : MonoBehaviour
{
    public bool playing;
    public void Play() { playing = true; }
}
