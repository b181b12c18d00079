/*
 * Listens for the quest-complete window closing and reads the quest id from vars[0].
 */
using UnityEngine;

namespace Assets.Scripts.Handlers
{
public class Q14Handler : MonoBehaviour
{
    private void Start()
    {
        UI_QuestComplete.instance.OnClose += OnClose;
    }

    private void OnClose(object[] vars)
    {
        int questId = (int)vars[0];
    }
}
}
