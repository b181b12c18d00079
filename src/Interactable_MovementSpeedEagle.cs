/*
 * Interacting plays effect 90 at this object, gives the player buff 107 with arguments 300 and
 * 1.5, and plays a sound there.
 */
using UnityEngine;

public class Interactable_MovementSpeedEagle : Interactable
{
    public override void Start()
    {
        OnInteract += OverrideInteract;

        base.Start();
    }

    void OverrideInteract(Interactable i)
    {
        GFXHandler.instance.PlayEffect(90, transform.position);
        Player.instance.buffs.AddBuff(107, 300f, 1.5f);
        AudioHandler.instance.PlaySound(DataLists.Sfxs._1086, transform.position);
    }
}
