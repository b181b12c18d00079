/*
 * Shows a small button when enemies near the player are waiting to respawn, and a panel that lists
 * them and can reset their timers. ManualStart builds the button and starts two timers:
 * CheckActive every three seconds and Tick every second, both after one second. CheckActive counts
 * qualifying respawning NPCs and shows or hides the button. Tick rebuilds the list panel while it
 * is open. Respawn and RespawnKey reset nearby timers and close everything. The methods share the
 * active, showing and respawningNpcsCount flags and the container_npcs panel.
 */
using LUI;
using System.Linq;
using UnityEngine;

public class UI_RespawningNpcs : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; each new instance overwrites it.
    /// </summary>
    public static UI_RespawningNpcs instance;
    private void Awake()
    {
        instance = this;
    }

    public LUI.LUIRect container;
    public LUI.LUIRect container_npcs;

    /// <summary>
    /// active tracks whether the button container is visible. showing tracks whether the list panel
    /// is open. Turning active off also closes the panel.
    /// </summary>
    public bool active = false;
    public bool showing = false;
    public void ManualStart()
    {
        // Both repeating calls start one second after this method runs, by which time container
        // exists. SetActive and Tick both dereference container.
        InvokeRepeating("CheckActive", 1, 3);
        InvokeRepeating("Tick", 1, 1);
        

        LUI.LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("RespawningNpcs");

        LUI_Button button = LUI_Core.instance.AddButton("RespawningNpcs/Button", "", Position.topLeft, Position.topLeft, new Vector2(0, -85), new Vector2(40, 40), ToggleShow, null, container);
        button.image.SetMaterial("Tribal");
        button.AddMouseHoverText("Enemies respawning nearby");

        this.SetActive(true);
    }
    private void CheckActive()
    {
        if(Player.instance.IsInCombat())
        {
            SetActive(false);
            return;
        }
        bool shouldActive = false;

        // Reset on every check. Tick's header shows this last counted value rather than
        // recounting.
        respawningNpcsCount = 0;
        foreach (NPCHandler.RespawningNpc respawningNpc in NPCHandler.instance.respawningNpcs)
        {
            if(respawningNpc != null)
            {
                // An NPC qualifies only if its time is above 2, it is closer than 15 units, and
                // its spawner's visibility checks pass. For example, entries {null, time 5 at
                // distance 10, time 1} count 1, provided the checks pass.
                if(respawningNpc.time > 2 && JalvetraRuntimeUtils.DistanceToPlayer(respawningNpc.pos) < 15)
                {
                    if (CBActions.instance.CheckCBChecks(NPCHandler.instance.FindNpcSpawnerById(respawningNpc.npcTypeId).visibilityChecks, this))
                    {
                        shouldActive = true;
                        respawningNpcsCount++;
                    }
                }
            }
        }

        if (shouldActive)
            SetActive(true);
        else
            SetActive(false);
    }

    private void SetActive(bool v)
    {
        this.active = v;
        if (active)
        {
            container.SetActive(true);
        }
        else
        {
            container.SetActive(false);
            if(this.showing)
            {
                this.Hide();
            }
        }
    }

    public int respawningNpcsCount = 0;
    private void ToggleShow(object[] obj)
    {
        if (showing)
            Hide();
        else
            Show();
    }

    private void Show()
    {
        this.showing = true;
        Tick();
    }
    private void Hide()
    {
        this.showing = false;
        if (container_npcs != null)
            container_npcs.Destroy();
    }
    private void Tick()
    {
        if(showing)
        {
            if (container_npcs != null)
                container_npcs.Destroy();

            container_npcs = LUI_Core.instance.AddImage("RespawningNpcs/Bg", Position.topLeft, Position.topLeft, new Vector2(0, -125), new Vector2(150, 0), container);
            

            int rows = 0;
            float rowMaxWidth = 0;
            // Row 0 is the header. Each row sits 25 units below the previous one, starting 5 units
            // from the top.
            LUI_Text respawning = LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - rows * 25), new Vector2(500, 25), container_npcs, respawningNpcsCount.ToString() + (respawningNpcsCount == 1 ? " enemy" : " enemies") + " respawning nearby:");
            respawning.AddOutline();
            rowMaxWidth = respawning.GetPreferredWidth();
            rows++;

            // Reorders the shared NPCHandler list itself, not a copy, by ascending time. Null
            // entries get a null key and sort first.
            NPCHandler.instance.respawningNpcs = NPCHandler.instance.respawningNpcs.OrderBy(x => x?.time).ToList();
            foreach (NPCHandler.RespawningNpc respawningNpc in NPCHandler.instance.respawningNpcs)
            {
                if (respawningNpc != null && respawningNpc.time > 2 && JalvetraRuntimeUtils.DistanceToPlayer(respawningNpc.pos) < 15)
                {
                    if (CBActions.instance.CheckCBChecks(NPCHandler.instance.FindNpcSpawnerById(respawningNpc.npcTypeId).visibilityChecks, this))
                    {
                        NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(respawningNpc.npcTypeId);

                        LUI_Text time = LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - rows * 25), new Vector2(500, 25), container_npcs, respawningNpc.time.ToString() + " - " + npcTemplate.npcName);
                        time.SetTextColor(Utils.Color255(200, 200, 200));

                        if(rowMaxWidth < time.GetPreferredWidth())
                        {
                            rowMaxWidth = time.GetPreferredWidth();
                        }

                        rows++;
                    }
                }
                // rows counts the header too, so at most three NPC rows are listed.
                if (rows >= 4)
                    break;
            }

            // Width fits the widest text plus 10. Height is 10 + rows*25, so a header and two NPCs
            // give 85. The button then sits at -90, just below that height.
            container_npcs.SetSize(rowMaxWidth + 10, container_npcs.GetSize().y);
            container_npcs.SetSize(container_npcs.GetSize().x, 10 + rows * 25);
            LUI_Core.instance.AddButton("Respawn now", Position.topLeft, Position.topLeft, new Vector2(0, -15 - rows * 25), new Vector2(100, 25), Respawn, null, container_npcs);
            rows++;

            // Closes the panel and hides the button when the last check found nothing.
            if (respawningNpcsCount == 0)
            {
                Hide();
                this.SetActive(false);
            }
        }
    }

    private void Respawn(object[] obj)
    {
        foreach(NPCHandler.RespawningNpc npc in NPCHandler.instance.respawningNpcs)
        {
            if(npc != null && JalvetraRuntimeUtils.DistanceToPlayer(npc.pos) < 15)
            {
                // Sets every non-null NPC within 15 units to exactly 2, ignoring visibility checks
                // and current time. Since both filters require time above 2, these NPCs stop being
                // listed or counted.
                npc.time = 2;
            }
        }
        this.Hide();
        this.SetActive(false);
    }

    internal void RespawnKey()
    {
        // Respawns only while the button is shown. Otherwise it explains the refusal in chat, but
        // only during combat, which is one of the reasons CheckActive hides the button.
        if (this.active)
            Respawn(null);
        else
        {
            if(Player.instance.IsInCombat())
            {
                UI_Chatbox.instance.AddChatMessage("You cannot respawn nearby enemies while in combat!", UI_Chatbox.MessageType.gameplay);
            }
        }
    }
}
