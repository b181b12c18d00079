/*
 * Opens or blocks the tutorial bridge and saves the state in the variable tutorialBridgeOpen.
 * Start restores the saved state. Toggle stores the new value, shows or hides the bush and bridge
 * collider together, then forces a grid map update so the change is picked up.
 */
using FenreTo;
using UnityEngine;

public class TutorialBlockedBridge : MonoBehaviour
{
    public GameObject bridgeCollider;
    public GameObject bush;

    public static TutorialBlockedBridge instance;

    public bool open;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Any nonzero saved value counts as open, and 0 starts the bridge blocked.
        Toggle(Variables.instance.GetVarIntValue("tutorialBridgeOpen") != 0 ? true : false);
    }

    public void Toggle(bool o)
    {
        open = o;
        if (o)
        {
            Variables.instance.SetVarInt("tutorialBridgeOpen", 1);
        }
        else
        {
            Variables.instance.SetVarInt("tutorialBridgeOpen", 0);
        }
        Debug.Log("Togglgin " + o.ToString());

        if (open)
        {
            bush.SetActive(false);
            bridgeCollider.SetActive(false);
        }
        else
        {
            bush.SetActive(true);
            bridgeCollider.SetActive(true);
        }
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
    }

    void Update()
    {

    }
}
