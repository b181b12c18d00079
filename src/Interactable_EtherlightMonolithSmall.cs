/*
 * A small monolith with a gem socket. Using its requiredItemId gem activates it and saves a
 * "Q74Gem" plus id variable, which Start reads to restore the glow. Once the variables for 821,
 * 822 and 823 are all 1, quest 74 moves to phase 3. An active stone also turns item 824 into its
 * chargedOrbItemId.
 */
using UnityEngine;

public class Interactable_EtherlightMonolithSmall : Interactable
{
    public int requiredItemId;
    public int chargedOrbItemId;
    public int chargedOrbGfxId;
    public GameObject glow;

    public bool active;
    public override void Start()
    {
        // Here the handlers are attached before base.Start. The glow is then turned off and
        // switched back on only when the saved variable is 1.
        OnUseItemInteract += UseItem;
        OnInteract += OverrideInteract;
        base.Start();
        glow.SetActive(false);
        // Example: a requiredItemId of 821 reads the variable "Q74Gem821".
        if (Variables.instance.GetVarIntValue("Q74Gem" + requiredItemId.ToString()) == 1)
        {
            Activate();
        }
    }

    private void OverrideInteract(Interactable i)
    {
        if (!active)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The small monolith has an empty socket in it.", i.transform);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Magical energies emanate from the stone.", i.transform);
        }
    }

    private void Activate()
    {
        glow.SetActive(true);
        active = true;
    }
    private void UseItem(Interactable i, int itemId)
    {
        // The right gem on a stone that is already active, or item 824 on an inactive one, falls
        // through to the "Nothing interesting happens." reply.
        if (itemId == requiredItemId && !active)
        {
            
            Variables.instance.SetVarInt("Q74Gem" + requiredItemId.ToString(), 1);
            UI_NPCChatBubbles.instance.AddChatBubble("The gem snaps into place and the monolith powers up!", i.transform);
            AudioHandler.instance.PlaySound(708, transform.position);
            AudioHandler.instance.PlaySound(600, transform.position);
            Activate();
            UI_Inventory.instance.RemoveItem(requiredItemId);
            // All three gem variables are checked after this one is stored, so whichever stone is
            // filled last advances the quest, in any order.
            if ((Variables.instance.GetVarIntValue("Q74Gem821") == 1) && (Variables.instance.GetVarIntValue("Q74Gem822") == 1) && (Variables.instance.GetVarIntValue("Q74Gem823") == 1))
            {
                QuestHandler.instance.UpdateQuest(DataLists.Quests._74, 3);
            }
        }
        else if (itemId == DataLists.Items._824 && active)
        {
            // Each use removes one item 824 and adds one charged orb, for as long as the stone
            // stays active.
            UI_Inventory.instance.RemoveItem(DataLists.Items._824);
            UI_Inventory.instance.AddItem(chargedOrbItemId);
            UI_NPCChatBubbles.instance.AddChatBubble("The gem charges itself with magical energies from the monolith!", i.transform);
            GFXHandler.instance.PlayEffect(chargedOrbGfxId, Player.instance.transform.position);
            AudioHandler.instance.PlaySound(853, Player.instance.transform.position);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", i.transform);
        }
    }
}
