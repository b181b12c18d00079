/*
 * Shows a single chat bubble with text once the player is inside an area and the parsed checks
 * pass. OnEnable parses checks into xmlChecks and runs Check every 0.25 s. The area is the box
 * collider's bounds or a radius of distance around this object, and the first success stops the
 * polling.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatPopupTrigger : MonoBehaviour
{
    public BoxCollider col;
    public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();
    public string text;
    public float distance = 7;

    public string checks;
    public CheckType checkType;
    public enum CheckType
    {
        distance,
        collider
    }

    /// <summary>
    /// Disabling and enabling the object again restarts the polling, so the bubble can appear once
    /// more.
    /// </summary>
    private void OnEnable()
    {
        xmlChecks = CBActions.instance.CreateCBChecks(checks);

        InvokeRepeating("Check", 0f, 0.25f);
    }

    private void OnDrawGizmos()
    {
    }

    void Check()
    {
        if(checkType == CheckType.collider)
        {
            // The collider is enabled only for this test, since Unity reports empty bounds for a
            // disabled collider.
            col.enabled = true;
            if (col.bounds.Contains(Player.instance.transform.position))
            {
                if (CBActions.instance.CheckCBChecks(xmlChecks, this))
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(text, transform, 0, 0, 0, false, 0, 0.75f);
                    CancelInvoke();
                }
            }
            col.enabled = false;
        }
        else
        {
            if (Vector3.Distance(transform.position, Player.instance.transform.position) < distance)
            {
                if (CBActions.instance.CheckCBChecks(xmlChecks, this))
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(text, transform, 0, 0, 0, false, 0, 0.75f);
                    CancelInvoke();
                }
            }
        }
    }
}
