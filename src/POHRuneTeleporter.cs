/*
 * Lets the player mark a spot with a rune. When ability 140 is used while consumable item 9178 is
 * selected, the player's position is saved and a marker object is spawned there. The marker is
 * rebuilt at the saved position after every save load. The component is exposed through a static
 * instance set in Awake.
 */
using UnityEngine;

public class POHRuneTeleporter : MonoBehaviour
{
    public static POHRuneTeleporter instance;

    public GameObject gfx;
    public Vector3 savedPosition;
    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both handlers are removed in OnDestroy.
        Player.instance.attacks.OnUseAbility += OnUseAbility;
        SaveHandler.onSaveLoaded += SaveHandler_onSaveLoaded;
    }

    void OnDestroy()
    {
        SaveHandler.onSaveLoaded -= SaveHandler_onSaveLoaded;
        // The player or its attacks may already be gone at teardown, so the unsubscribe is
        // guarded.
        if (Player.instance != null && Player.instance.attacks != null)
        {
            Player.instance.attacks.OnUseAbility -= OnUseAbility;
        }
    }

    private void SaveHandler_onSaveLoaded(SaveHandler.Save obj)
    {
        MakeGfx();
    }

    void MakeGfx()
    {
        // Removing the old marker first keeps a single marker in the scene.
        if (gfx != null)
        {
            Destroy(gfx.gameObject);
        }

        gfx = Instantiate(Resources.Load<GameObject>("POHRuneTeleporterGfx"));
        gfx.transform.position = savedPosition;
    }

    public void OnUseAbility(int id)
    {
        if (id == 140)
        {
            if (UI_Inventory.instance.currentConsumableItem.itemId == 9178)
            {
                savedPosition = Player.instance.transform.position;
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("You use the rune to mark this location.", Player.instance.transform);
                AudioHandler.instance.Play2DSound(853);
                MakeGfx();
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
