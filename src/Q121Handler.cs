/*
 * Listens for the book UI closing. When book 33 is closed while quest 121 is at phase 7, it
 * advances the quest to phase 8, gives item 1347 and queues two timed messages. It subscribes in
 * Start and unsubscribes in OnDestroy, so UI_Book.instance must exist at both times.
 */
using UnityEngine;

public class Q121Handler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        UI_Book.instance.OnClose += OnCloseBook;
	}

    private void OnDestroy()
    {
        UI_Book.instance.OnClose -= OnCloseBook;
    }

    void OnCloseBook(params object[] vars)
    {
        // The first event argument must be a boxed int book id; any other type makes this cast
        // throw.
        int bookId = (int)vars[0];
        Debug.Log($"closing book {bookId}");

        // Check if player is picking up the book

        if (bookId == 33)
        {
            if (QuestHandler.instance.getQuestPhase(121) == 7)
            {
                QuestHandler.instance.UpdateQuest(121, 8);
                UI_Inventory.instance.AddItem(1347, 1, true, true);
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBoxMessage, timer = 0.25f, chat = "Only the confession on a stone tablet is to be found here, you take it with you."});
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, transform = Player.instance.transform, timer = 1.25f, chat = "An ominous find... I wonder what Sara Croft will make of this." });
            }
        }
    }
}
