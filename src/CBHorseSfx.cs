/*
 * Plays sound 693 once at start. Each HorseSfx call plays an id chosen from list by LoopIntList,
 * which receives counter by reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBHorseSfx : MonoBehaviour
{
    public int counter;
    public List<int> list = new List<int>() { 690, 691, 692 };

    public void Start()
    {
        AudioHandler.instance.PlaySound(693, transform.position);
    }

    public void HorseSfx()
    {
        AudioHandler.instance.PlaySound(list.LoopIntList(ref counter), transform.position);
    }
}
