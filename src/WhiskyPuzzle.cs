/*
 * Drives the whisky puzzle: four valves shift pressure across three chambers, a hopper takes up to
 * 10 barley, and a lever checks that the barley is full and every chamber sits at its correct
 * pressure before filling the barrel. The whiskyReady flag links the lever to the barrel, which
 * hands out item 222 once quest 10 is at phase 999. Every handler except the chamber inspection
 * first sends the player to NPC 62 while quest 10 is at phase 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhiskyPuzzle : MonoBehaviour
{
    public List<WhiskyPressureChamber> chambers = new List<WhiskyPressureChamber>();
    public List<Interactable> valves = new List<Interactable>();
    public Interactable lever;
    public Interactable hopper;
    public Interactable whiskyBarrel;
    public GameObject whiskyInBarrel;

    public int addedItems;
    bool whiskyReady;

    void Start()
    {
        // Needs at least four valves in this fixed order, and the valve handlers need at least
        // three chambers.
        valves[0].OnInteract += TurnValve1;
        valves[1].OnInteract += TurnValve2;
        valves[2].OnInteract += TurnValve3;
        valves[3].OnInteract += TurnValve4;
        lever.OnInteract += PullLever;
        whiskyBarrel.OnInteract += CheckBarrel;
        // Each hopper event binds to the AddToStorage overload matching its delegate signature.
        hopper.OnUseItemInteract += AddToStorage;
        hopper.OnInteract += AddToStorage;

        foreach (var i in chambers)
        {
            Debug.Log("added");
            i.interactable.OnInteract += CheckChamber;
        }
    }

    void CheckChamber(Interactable i)
    {
        Debug.Log("checkin");
        foreach (var c in chambers)
        {
            // Matches the chamber whose interactable raised the event and reports its pressure in
            // chat and as a bubble.
            if (c.interactable.Equals(i))
            {
                UI_Chatbox.instance.AddChatMessage("Pressure in chamber: " + c.pressure.ToString() + "/12", UI_Chatbox.MessageType.gameplay);
                UI_NPCChatBubbles.instance.AddChatBubble("Pressure in chamber: " + c.pressure.ToString() + "/12", c.interactable.transform, false);
            }
        }
    }

    void CheckBarrel(Interactable i)
    {
        if(QuestHandler.instance.getQuestPhase(10) == 0)
        {

            NPCHandler.instance.InteractWithNpc(62);
            return;
        }

        if (whiskyReady)
        {
            if(QuestHandler.instance.getQuestPhase(10) == 999)
            {
                whiskyReady = false;
                whiskyInBarrel.SetActive(false);
                UI_Inventory.instance.AddItem(222);
            }
            else
            {
                // The whisky stays in the barrel here; it is only handed out while the phase is
                // 999.
                QuestHandler.instance.UpdateQuest(10, 2);
                NPCHandler.instance.InteractWithNpc(62);
            }
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("It's empty. Sad.", UI_Chatbox.MessageType.gameplay);
        }
    }

    void AddToStorage(Interactable i)
    {
        
    }

    void AddToStorage(Interactable i, int itemId)
    {
        Debug.Log("asd");
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }
        if (UI_Inventory.instance.usingItem)
        {
            if(UI_Inventory.instance.usingItemSlot.itemId == 220)
            {

                //is barley
                int count = UI_Inventory.instance.CountItem(220);
                // Tops up to 10 with what the player holds: with 7 added and 5 carried, needed is
                // 3 and only 3 are removed. Once full, needed is 0 and the message below returns
                // before anything is removed.
                int needed = 10 - addedItems;
                int adding = Mathf.Min(needed, count);

                if (needed <= 0)
                {
                    UI_Chatbox.instance.AddChatMessage("The pipe is full of barley now.", UI_Chatbox.MessageType.gameplay);
                    return;
                }

                addedItems += adding;
                UI_Inventory.instance.RemoveItem(220, adding);

                UI_Chatbox.instance.AddChatMessage("You dump " + adding.ToString() + " barley into the pipe. Now at " + addedItems.ToString() + " barley.", UI_Chatbox.MessageType.gameplay);
            }
            else
            {
                //is not barley
                UI_Chatbox.instance.AddChatMessage("It doesn't seem like a good idea to add anything other than barley into the pipe.", UI_Chatbox.MessageType.gameplay);
            }
        }
        else
        {
            UI_TutorialTips.instance.ShowTip(12);
            UI_Chatbox.instance.AddChatMessage("Barley is fed in through this pipe. Now at " + addedItems.ToString() + " barley.", UI_Chatbox.MessageType.gameplay);
        }
    }

    void PullLever(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }

        if(whiskyReady)
        {
            UI_Chatbox.instance.AddChatMessage("The whisky barrel is already full.", UI_Chatbox.MessageType.gameplay);
            return;
        }

        // Requires exactly 10; AddToStorage never lets the count exceed that.
        if(addedItems == 10)
        {
            bool isCorrect = true;

            foreach (var c in chambers)
            {
                if (c.pressure != c.correctPressure)
                {
                    isCorrect = false;
                }
            }

            if(isCorrect)
            {
                // Barley is consumed only on success; on a wrong pressure addedItems is kept, so
                // the lever can be pulled again after adjusting the valves.
                addedItems = 0;
                UI_Chatbox.instance.AddChatMessage("You pull the lever.", UI_Chatbox.MessageType.gameplay);
                whiskyReady = true;
                whiskyInBarrel.SetActive(true);
                CinematicMaster3000.instance.StartCinematic(39);
            }
            else
            {
                foreach (var c in chambers)
                {
                    if (c.pressure > 0)
                    {
                        // Only chambers holding pressure are vented, so empty chambers play no
                        // release sound or effect.
                        c.ReleasePressure();
                    }
                }
                UI_Chatbox.instance.AddChatMessage("The pressure is wrong! You ruined the barley!", UI_Chatbox.MessageType.gameplay);
            }
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("The pipe needs to be full of barley (10).", UI_Chatbox.MessageType.gameplay);
        }
    }
    public void TurnValve1(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }
        // Each chamber applies its own clamp and overflow rule: from 0,0,0 this valve gives 0,5,7,
        // and a second turn gives 0,10,0 because chamber 2 reaches 14 and vents.
        chambers[0].AddPressure(-2);
        chambers[1].AddPressure(5);
        chambers[2].AddPressure(7);

        AudioHandler.instance.PlaySound(639, i.transform.position);
        AudioHandler.instance.PlaySound(643, i.transform.position);
    }
    public void TurnValve2(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }
        chambers[0].AddPressure(3);
        chambers[1].AddPressure(-3);
        chambers[2].AddPressure(3);

        AudioHandler.instance.PlaySound(639, i.transform.position);
        AudioHandler.instance.PlaySound(643, i.transform.position);
    }
    public void TurnValve3(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }
        chambers[0].AddPressure(6);
        chambers[1].AddPressure(4);
        chambers[2].AddPressure(-3);

        AudioHandler.instance.PlaySound(639, i.transform.position);
        AudioHandler.instance.PlaySound(643, i.transform.position);
    }
    public void TurnValve4(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(10) == 0)
        {
            NPCHandler.instance.InteractWithNpc(62);
            return;
        }
        // Vents all three chambers regardless of pressure, so the release sound plays three times.
        chambers[0].ReleasePressure();
        chambers[1].ReleasePressure();
        chambers[2].ReleasePressure();

        AudioHandler.instance.PlaySound(639, i.transform.position);
        AudioHandler.instance.PlaySound(643, i.transform.position);

        UI_Chatbox.instance.AddChatMessage("You reset the pressure in all chambers.", UI_Chatbox.MessageType.gameplay);
    }

    void Update()
    {
        foreach (var c in chambers)
        {
            // Rebuilt from the cached base name each frame so the label shows the live pressure.
            c.interactable.objectName = c.interactableName + " (" + c.pressure.ToString() + "/12)";
        }
    }
}
