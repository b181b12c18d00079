/*
 * Banks ore into a sack kept in a persistent variable when the player uses the sack object, and
 * pays out rewards from it depending on the phase of quest 100. Each use moves every item 764 the
 * player holds into the counter, then, if the quest phase and count allow, takes 50 or 100 ore
 * from the counter for a payout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using Photon.Pun;

public class MiningAfkMinigameHandler : MonoBehaviour
{
    public Interactable miningSack;

    private void Start()
    {
        miningSack.OnInteract += OnSackInteract;
    }

    private void OnSackInteract(Interactable i)
    {
        int EnergyOrb = UI_Inventory.instance.CountItem(764);

        int OreAmountInSack = GetOreAmountInSack();

        // Every item 764 held is moved in one go, so a player with none just sees the current
        // count.
        UI_Inventory.instance.RemoveItem(764, EnergyOrb);
        OreAmountInSack += EnergyOrb;
        Variables.instance.SetVarInt("MiningAFKMinigameOreCount", OreAmountInSack);

        UI_Chatbox.instance.AddChatMessage("Ore in sack: " + GetOreAmountInSack(), UI_Chatbox.MessageType.gameplay);

        // Example: 30 in the sack plus 25 carried makes 55; in phase 1, 50 are spent for one item
        // 765, leaving 5.
        if (QuestHandler.instance.getQuestPhase(100) == 1 && OreAmountInSack >= 50)
        {

            Variables.instance.SetVarInt("MiningAFKMinigameOreCount", OreAmountInSack - 50);
            UI_Inventory.instance.AddItem(765, 1, true);

            UI_Chatbox.instance.AddChatMessage("Remaining ore: " + GetOreAmountInSack(), UI_Chatbox.MessageType.gameplay);
        }

        // The two payouts need different phases, so at most one applies per use; in phase 999, 100
        // ore buys ten of item 765.
        if (QuestHandler.instance.getQuestPhase(100) == 999 && OreAmountInSack >= 100)
        {
    
            UI_Chatbox.instance.AddChatMessage("You have filled the sack and Murray has paid you.", UI_Chatbox.MessageType.gameplay);
            Variables.instance.SetVarInt("MiningAFKMinigameOreCount", OreAmountInSack - 100);
            UI_Inventory.instance.AddItem(765, 10, true);
            UI_Chatbox.instance.AddChatMessage("Remaining ore: " + GetOreAmountInSack(), UI_Chatbox.MessageType.gameplay);
        }

    }

    private int GetOreAmountInSack()
    {
        return Variables.instance.GetVarIntValue("MiningAFKMinigameOreCount");
    }
}
