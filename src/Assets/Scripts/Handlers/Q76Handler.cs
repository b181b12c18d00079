/*
 * Grants player house 5 from Gabrius dialogue and, when the completion window for quest 76 closes,
 * opens the Houses tab on that house. Start subscribes to both events. Picking node 266 or 356 in
 * "Dialogue_Gabrius" unlocks the house, plays sounds, announces it in a popup and in chat, and
 * adds an item to the inventory.
 */
using UnityEngine;

namespace Assets.Scripts.Handlers
{
public class Q76Handler : MonoBehaviour
{
    private void Start()
    {
        UI_QuestComplete.instance.OnClose += OnCloseQuestCompleteWindow;
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
    }

    private void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
    }

    private void OnPlayerPickOption(string dialgoueId, int node, int option)
    {
        if (dialgoueId == "Dialogue_Gabrius")
        {
            if (node == 266 || node == 356)
            {
                // The Contains check stops house 5 from being added twice if both nodes are
                // picked.
                if (PlayerHouseHandler.instance.unlockedHouses.Contains(5) == false)
                {
                    PlayerHouseHandler.instance.unlockedHouses.Add(5);
                }

                AudioHandler.instance.Play2DSound(DataLists.Audio._83);
                AudioHandler.instance.Play2DSound(DataLists.Audio._833);
                UI_QueuedPopups.instance.AddCustomNotification("Congratulations, you are now the owner of '" + PlayerHouseHandler.instance.GetHouseTemplate(5).name + "'!", "Notifications/House");
                UI_Chatbox.instance.AddChatMessage("Congratulations, you are now the owner of '" + PlayerHouseHandler.instance.GetHouseTemplate(5).name + "'!", UI_Chatbox.MessageType.gameplay);
                UI_Inventory.instance.AddItem(DataLists.Items._780);//add to inventory instead of equipment, in-case player has a full inventory

                UI_QuestComplete.instance.OnClose += OnCloseQuestCompleteWindow;
            }
        }
    }

    private void OnCloseQuestCompleteWindow(object[] vars)
    {
        // vars[0] must hold a boxed int, or the cast throws.
        int questId = (int)vars[0];
        if (questId == 76)
        {
            // In the demo build, the playtest end panel is shown before the house tab opens.
            if (GameHandler.demo)
            {
                UI_PlaytestEndInfo.instance.Activate();
            }
            // Open Houses tab
            UI_BottomRightTabs.instance.CloseAllTabs();
            UI_BottomRightTabs.instance.OpenTab(UI_BottomRightTabs.Houses);
            // ClickHouse takes an object array whose first element is the house template to
            // select.
            Assets.Scripts.UI.UI_BottomRightTab_Houses.instance.ClickHouse(new object[] { PlayerHouseHandler.instance.GetHouseTemplate(5) });
        }
    }
}
}
