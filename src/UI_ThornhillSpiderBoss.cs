/*
 * Shows a boss health bar at the top of the screen while an NPC of type id 191 exists within 30
 * units of the player. A one-second poll, starting after two seconds, looks up that NPC and calls
 * Activate or Deactivate when it enters or leaves range. Activate builds the name, a black
 * backing, a red fill and a frame. Update then eases the red fill's width toward current health
 * over max health.
 */
using UnityEngine;

public class UI_ThornhillSpiderBoss : MonoBehaviour
{
    public static UI_ThornhillSpiderBoss instance;

    LUI.LUIRect container;
    public NPC boss;
    public bool active;

    LUI.LUI_Image progressBar;
    public LUI.LUI_Image bg;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LUI.LUI_Core.instance.Setup();
        InvokeRepeating("Tick1000",2,1);
    }

    void Tick1000()
    {
        // The NPC is looked up on every tick, so a new one of this type is picked up.
        boss = NPCHandler.instance.GetNpcByTypeId(191);
        if (boss != null && Vector3.Distance(Player.instance.transform.position, boss.transform.position) < 30)
        {
            if (!active)
            {
                Activate();
            }

        }
        else
        {
            if (active)
            {
                Deactivate();
            }
        }
    }

    public void Deactivate()
    {
        if (container != null)
        {
            container.Destroy();
        }
        active = false;
        // Clearing the bar stops Update from resizing a destroyed image.
        progressBar = null;
    }

    public void Activate()
    {
        Debug.Log("Activate boss UI");

        active = true;
        if (container != null)
        {
            container.Destroy();
        }
        container = LUI.LUI_Core.instance.AddEmptyContainer("GabriusCrpytBoss");

        Vector2 baseOffset = new Vector2(0, -150);
        bg = LUI.LUI_Core.instance.AddImage("Common/Black", LUI.Position.topMiddle, LUI.Position.topMiddle, baseOffset, new Vector2(500, 25), container);

        LUI.LUI_Core.AddText(30, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, baseOffset + new Vector2(0, 50), new Vector2(500, 50), container, boss.npcName.ToUpper() + "");
        // The red fill starts at zero width, 250 px left of the bar's centre, so a width of 500
        // spans the whole backing.
        progressBar = LUI.LUI_Core.instance.AddImage("Common/Red", LUI.Position.topLeft, LUI.Position.topMiddle, baseOffset - new Vector2(250f, 0f), new Vector2(0, 25), container);

        LUI.LUI_Core.instance.AddImage("Common/HealthBarBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, baseOffset, new Vector2(500, 25), container);

    }

    void Update()
    {
        if (active)
        {
            if (progressBar != null)
            {
                if (boss != null)
                {
                    float maxHealth = boss.stats.GetStatValue(StatsHandler.StatType.health);
                    float health = boss.currentHealth;
                    // At 300 of 1200 health the target width is 125 px. LerpSize moves toward it
                    // each frame rather than jumping, and a missing boss drains the bar to zero.
                    progressBar.LerpSize(new Vector2(500f * health / maxHealth, 25), 5f);
                }
                else
                {
                    progressBar.LerpSize(new Vector2(0, 25), 5f);
                }
            }
        }
    }
}
