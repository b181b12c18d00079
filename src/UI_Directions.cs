/*
 * Builds a "directions" list window of destinations and, when an entry is clicked, makes the
 * current dialogue NPC turn toward a matching location within 100 units of the player and announce
 * the distance in a chat bubble. Activate fills the shared objects list through GetObjects, then
 * builds the window, whose scroll view DrawObjects rebuilds. UpdateSearch polls the search box
 * every quarter second and redraws only when the text changes. ClickButton dispatches by object
 * type to FindItem, FindNpc or FindWorkbench, which all rely on DialogueHandler having a current
 * NPC. Deactivate only hides the window; the next Activate destroys and rebuilds it.
 */
using LUI;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UI_Directions : MonoBehaviour
{
    LUIRect container;
    public static UI_Directions instance;
    LUI_Image bg;
    LUI_ScrollView scrollView;
    /// <summary>
    /// Last polled search text; an empty value means no filtering.
    /// </summary>
    private string searchKeyword = "";
    /// <summary>
    /// Text used for the last redraw, so UpdateSearch can skip redraws while the text is unchanged.
    /// </summary>
    private string oldKeyword = "";
    LUI_InputField searchInput;
    private int windowWidth;

    /// <summary>
    /// Rebuilt in place by GetObjects on every Activate; DrawObjects filters it but never changes
    /// it.
    /// </summary>
    public List<Object> objects = new List<Object>();

    public enum ObjectType
    {
        item,
        npc,
        harvestable,
        workbench
    }

    /// <summary>
    /// One list entry; id is read as an NPC type id, item type id or workbench template id
    /// depending on objectType.
    /// </summary>
    public class Object
    {
        public ObjectType objectType;
        public int id;
        public string name;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Polled rather than bound to an input event, so search results can lag typing by up to
        // 0.25 seconds.
        InvokeRepeating("UpdateSearch", 0, 0.25f);
    }

    void UpdateSearch()
    {
        // The active check keeps a closed window from being redrawn.
        if (active)
        {
            searchKeyword = searchInput.GetText();
            if(oldKeyword != searchKeyword)
            {
                oldKeyword = searchKeyword;
                DrawObjects();
            }
        }
    }

    public void Activate()
    {
        active = true;
        // Both keywords are reset so a fresh window starts unfiltered and a stale keyword from a
        // previous session does not block the next change check.
        searchKeyword = "";
        oldKeyword = "";
        LUI_Core.instance.Setup();
        if (container != null)
            container.Destroy();
        // GetObjects clears and refills the objects field and returns that same list, so this
        // assignment keeps the same instance.
        objects = GetObjects();
        container = LUI_Core.instance.AddEmptyContainer("UI/Directions");
        windowWidth = 350;
        bg = LUI_Core.instance.AddImage(null, Position.bottomLeft, Position.bottomLeft, new Vector2(77,32), new Vector2(windowWidth, 356), container.GetParentTransform());
        // DrawObjects runs before the search field exists; it only reads searchKeyword, which was
        // just reset, so the order is harmless.
        DrawObjects();
        LUI_Core.AddText(TextAnchor.MiddleLeft, Position.bottomLeft, Position.bottomLeft, new Vector2(5f, 5f), new Vector2(180, 35), bg, "Search:");
        searchInput = LUI_Core.instance.AddInputField(Position.bottomLeft, Position.bottomLeft, new Vector2(70f, 8), new Vector2(265, 25), bg, TextAnchor.MiddleLeft);
    }

    /// <summary>
    /// Destroys and recreates the whole scroll view on each call instead of hiding rows, so the row
    /// index i counts only entries that match the filter.
    /// </summary>
    public void DrawObjects()
    {
        if (scrollView != null)
            scrollView.Destroy();
        scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(10, -50), new Vector2(windowWidth - 20, 260), new Vector2(windowWidth - 40, 1000), bg);
        int i = 0;
        foreach (Object o in objects)
        {
            // Case-insensitive substring match; for example "ban" matches "Bank".
            if(searchKeyword == "" || o.name.ToLower().Contains(searchKeyword.ToLower()))
            {
                // Rows stack 30 units apart by match count, so the third match sits at y = -60.
                LUI_Button button = LUI_Core.instance.AddButton("Common/invisible", o.name, Position.topLeft, Position.topLeft, new Vector2(0, i * -30), new Vector2(310, 30), ClickButton, new object[] { o }, scrollView.GetContentTransform());
                button.SetHighlightSprite("Common/white-highlight");
                // Each row gets an icon chosen by its type; harvestable entries get none.
                if (o.objectType == ObjectType.item)
                    LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(o.id), Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(30, 30), button.image).RaycastImage(false);
                if (o.objectType == ObjectType.npc)
                {
                    // Fighting NPCs get the mob icon and others the plain NPC icon.
                    if (NPCHandler.instance.getNpcTemplate(o.id).canFight)
                        LUI_Core.instance.AddImage("Directions/mob", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(30, 30), button.image).RaycastImage(false);
                    else
                        LUI_Core.instance.AddImage("Directions/npc", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(30, 30), button.image).RaycastImage(false);
                }
                if (o.objectType == ObjectType.workbench)
                {
                    CraftingHandler.CraftingWorkbenchTemplate wbTemplate = CraftingHandler.instance.GetWorkbenchTemplate(o.id);
                    LUI_Core.instance.AddImage("Skills/" + wbTemplate.skillType.ToString(), Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(25, 25), button.image).RaycastImage(false);
                }
                i++;
            }
        }
        // Content height follows the number of drawn rows, for example 5 matches give 150.
        scrollView.SetContentHeight(i * 30);
    }

    /// <summary>
    /// vars[0] carries the Object that was bound to the button in DrawObjects.
    /// </summary>
    void ClickButton(object[] vars)
    {
        Object o = (Object)vars[0];
        UnityEngine.Debug.Log("clicked");
        if (o.objectType == ObjectType.item)
            FindItem(o);
        if (o.objectType == ObjectType.npc)
            FindNpc(o);
        if (o.objectType == ObjectType.workbench)
            FindWorkbench(o);
    }

    void FindNpc (Object o)
    {
        int npcTypeId = o.id;
        bool found = false;

        Vector3 stepPos = Vector3.zero;
        float distance = 0;

        // There is no break, so among the spawners of this type that are in range and visible, the
        // last one in list order wins, not the nearest.
        foreach (NPCHandler.NPCSpawner spawner in NPCHandler.instance.npcSpawners)
        {
            if (spawner.typeId == npcTypeId)
            {
                float dist = Vector3.Distance(Player.instance.transform.position, spawner.startingPosition);
                if (dist < 100f)
                {
                    if (CBActions.instance.CheckCBChecks(spawner.visibilityChecks))
                    {
                        NPCHandler.NPCTemplate t = NPCHandler.instance.getNpcTemplate(spawner.typeId);
                        found = true;
                        stepPos = spawner.startingPosition;
                        distance = dist;
                    }
                }
            }
        }

        // Animation 17 plus facing the target marks success; animation 59 plus facing the player
        // marks failure. The same pairs are used in FindWorkbench and FindItem.
        if (found)
        {
            DialogueHandler.instance.currentNpc.animations.PlayAnimation(17, 1);
            DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 17);
            DialogueHandler.instance.currentNpc.LookAtPositionSmooth(stepPos);
            // The distance is shown as the raw float string.
            UI_NPCChatBubbles.instance.AddChatBubble("Dat way. " + distance.ToString(), DialogueHandler.instance.currentNpc.transform);
            
        }
        else
        {
            DialogueHandler.instance.currentNpc.animations.PlayAnimation(59, 1);
            DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 59);
            DialogueHandler.instance.currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
            UI_NPCChatBubbles.instance.AddChatBubble("idk", DialogueHandler.instance.currentNpc.transform);
        }
    }

    void FindWorkbench(Object o)
    {
        int workbenchTypeId = o.id;
        bool found = false;

        Vector3 stepPos = Vector3.zero;
        float distance = 0;

        // Takes the first workbench of the requested template within 100 units; the found check at
        // the top of the loop ends the scan after that match.
        foreach (Interactable_Workbench wb in CraftingHandler.instance.workbenches)
        {
            if (found)
                break;

            // Null entries are skipped.
            if (wb != null && wb.workbenchId == workbenchTypeId)
            {
                float dist = Vector3.Distance(Player.instance.transform.position, wb.transform.position);
                if (dist < 100f)
                {
                    found = true;
                    stepPos = wb.transform.position;
                    distance = dist;
                }
            }
        }

        if (found)
        {
            DialogueHandler.instance.currentNpc.animations.PlayAnimation(17, 1);
            DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 17);
            DialogueHandler.instance.currentNpc.LookAtPositionSmooth(stepPos);
            UI_NPCChatBubbles.instance.AddChatBubble("Dat way. " + distance.ToString(), DialogueHandler.instance.currentNpc.transform);

        }
        else
        {
            DialogueHandler.instance.currentNpc.animations.PlayAnimation(59, 1);
            DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 59);
            DialogueHandler.instance.currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
            UI_NPCChatBubbles.instance.AddChatBubble("idk", DialogueHandler.instance.currentNpc.transform);
        }
    }

    /// <summary>
    /// Searches sources in a fixed order, stopping at the first that yields a match: a special case
    /// for one id, loot spawners, harvestable resources, then NPC spawners' shops and drop tables.
    /// Each source posts its own chat bubble when it matches.
    /// </summary>
    void FindItem(Object o)
    {
        int itemId = o.id;
        bool found = false;
        Vector3? stepPos = null;
        // This id is answered with a fixed hint and no position, so stepPos stays null and the
        // reaction at the end takes the no-position branch.
        if(itemId == 235)
        {
            found = true;
            UI_NPCChatBubbles.instance.AddChatBubble("You'll need to crush some bones with a pestle and mortar", DialogueHandler.instance.currentNpc.transform);
        }

        //Lootbags
        float distance = 0;
        if (!found)
        {
            foreach (LootHandler.LootSpawner ls in LootHandler.instance.lootSpawners)
            {
                float dist = Vector3.Distance(Player.instance.transform.position, ls.pos);
                if (dist < 100f)
                {
                    // Lootbags count only when in range, of the right item and passing their
                    // checks. The found check inside this branch means the first qualifying
                    // lootbag is used and the loop breaks on the next one.
                    if (ls.itemId == itemId && CBActions.instance.CheckCBChecks(ls.xmlChecks))
                    {
                        if (found)
                            break;
                        UnityEngine.Debug.Log("found lootbag");
                        found = true;
                        stepPos = ls.pos;
                        distance = dist;
                        UI_NPCChatBubbles.instance.AddChatBubble("Dat way, lootbag, " + distance.ToString(), DialogueHandler.instance.currentNpc.transform);
                    }
                }
            }
        }

        //harvestables
        if (!found)
        {
            // Uses the first resource within range that lists the item among its drops.
            foreach (Interactable_Resource r in HarvestablesHandler.instance.resources)
            {
                if (found)
                    break;
                if (r != null)
                {
                    float dist = Vector3.Distance(Player.instance.transform.position, r.transform.position);
                    if (dist < 100f)
                    {
                        foreach (Interactable_Resource.Drop d in r.drops)
                        {
                            if (found)
                                break;
                            if (d.itemId == itemId)
                            {
                                found = true;
                                stepPos = r.transform.position;
                                distance = dist;
                                UI_NPCChatBubbles.instance.AddChatBubble(distance.ToString() + " Dat way, " + r.objectName, DialogueHandler.instance.currentNpc.transform);
                            }
                        }
                    }
                }
            }
        }

        //mobs
        if (!found)
        {
            // For each spawner in range and visible, its shop is checked before the drop tables
            // that list its NPC type.
            foreach (NPCHandler.NPCSpawner spawner in NPCHandler.instance.npcSpawners)
            {
                if (found)
                    break;
                float dist = Vector3.Distance(Player.instance.transform.position, spawner.startingPosition);
                if (dist < 100f)
                {
                    if (CBActions.instance.CheckCBChecks(spawner.visibilityChecks))
                    {
                        NPCHandler.NPCTemplate t = NPCHandler.instance.getNpcTemplate(spawner.typeId);
                        // A shopId of 0 means the NPC has no shop to check.
                        if(t.shopId != 0)
                        {
                            ShopHandler.Shop s = ShopHandler.instance.GetShop(t.shopId);
                            foreach (ShopHandler.ShopItem si in s.items)
                            {
                                if (found)
                                    break;
                                // Shop items whose checks fail are skipped even if the item
                                // matches.
                                if (CBActions.instance.CheckCBChecks(si.xmlChecks))
                                {
                                    if(si.itemTypeId == itemId)
                                    {
                                        found = true;
                                        stepPos = spawner.startingPosition;
                                        distance = dist;
                                        UI_NPCChatBubbles.instance.AddChatBubble(distance.ToString() + " Dat way, " + t.npcName + ", shop " + s.name, DialogueHandler.instance.currentNpc.transform);
                                    }
                                }
                            }
                        }
                        foreach (LootHandler.DropTable dt in LootHandler.instance.dropTables)
                        {
                            if (found)
                                break;
                            // Drop tables apply when their npcIds include this spawner's type.
                            if (dt.npcIds.Contains(spawner.typeId))
                            {
                                foreach (LootHandler.DropTableItem dti in dt.drops)
                                {
                                    if (dti.itemTypeId == itemId)
                                    {
                                        found = true;
                                        stepPos = spawner.startingPosition;
                                        distance = dist;
                                        UI_NPCChatBubbles.instance.AddChatBubble(distance.ToString() + " Dat way, kill sum " + t.npcName, DialogueHandler.instance.currentNpc.transform);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        if (found)
        {
            // stepPos is still null only in the special-case branch, where the NPC faces the
            // player instead of a location.
            if (stepPos != null)
            {
                DialogueHandler.instance.currentNpc.animations.PlayAnimation(17, 1);
                DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 17);
                DialogueHandler.instance.currentNpc.LookAtPositionSmooth((Vector3)stepPos);
            }
            else
            {
                DialogueHandler.instance.currentNpc.animations.PlayAnimation(59, 1);
                DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 59);
                DialogueHandler.instance.currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
            }

        }
        else
        {
            // Only the no-match path adds the "idk" bubble; every match branch has already posted
            // its own.
            DialogueHandler.instance.currentNpc.animations.PlayAnimation(59, 1);
            DialogueHandler.instance.currentNpc.animations.ResetAnimationToIdle(2, 59);
            DialogueHandler.instance.currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
            UI_NPCChatBubbles.instance.AddChatBubble("idk", DialogueHandler.instance.currentNpc.transform);
        }
    }

    /// <summary>
    /// Fills the shared objects field as a side effect and returns it. The Bank entry comes first,
    /// then item destinations, NPCs near the player and every workbench template.
    /// </summary>
    List<Object> GetObjects()
    {
        objects.Clear();
        objects.Add(new Object() { id = 8, name = "Bank", objectType = ObjectType.npc });

        // Seeded with one fixed item id that is always listed; more items are added when they use
        // a tool and the player meets their skill level.
        List<int> itemIds = new List<int>() { 234 };
        foreach (ItemHandler.Item item in ItemHandler.instance.items)
        {
            if(item.tool != HarvestablesHandler.Tool.none)
                if (item.skill == SkillsHandler.SkillType.none || (Player.instance.levels.GetSkill(item.skill).GetLevel() >= item.level))
                    itemIds.Add(item.typeId);
        }

        foreach(int i in itemIds)
        {
            // GetItem is trusted to resolve every collected id; a null name is replaced so
            // DrawObjects' filter never calls ToLower on null.
            ItemHandler.Item item = ItemHandler.instance.GetItem(i);
            objects.Add(new Object() { id = i, name = item.GetItemName() ?? "", objectType = ObjectType.item });
        }

        foreach(NPCHandler.NPCSpawner spawner in NPCHandler.instance.npcSpawners)
        {
            NPCHandler.NPCTemplate t = NPCHandler.instance.getNpcTemplate(spawner.typeId);
            bool alreadyAdded = false;
            // Skips a spawner whose type id, or whose template name, matches an NPC entry already
            // in the list. This collapses multiple spawners of one NPC, and same-named NPC types,
            // into one entry, including against the Bank entry.
            foreach (Object o in objects)
            {
                if(o.objectType == ObjectType.npc)
                {
                    if (o.id == spawner.typeId || t.npcName == NPCHandler.instance.getNpcTemplate(o.id).npcName)
                        alreadyAdded = true;
                }
            }
            if (!alreadyAdded)
            {
                // Only NPCs spawning within 100 units that pass visibility checks are listed, the
                // same radius the Find methods use.
                if (Vector3.Distance(Player.instance.transform.position, spawner.startingPosition) < 100f)
                {
                    if (CBActions.instance.CheckCBChecks(spawner.visibilityChecks))
                    {
                        objects.Add(new Object() { id = spawner.typeId, name = t.npcName ?? "", objectType = ObjectType.npc });
                    }
                }
            }
        }

        // Workbenches are listed without a range check, so FindWorkbench can still answer "idk"
        // for one that is listed.
        foreach (CraftingHandler.CraftingWorkbenchTemplate t in CraftingHandler.instance.craftingWorkbenchTemplates)
        {
            objects.Add(new Object() { id = t.id, name = t.workbenchName ?? "", objectType = ObjectType.workbench });
        }
        return objects;
    }

    /// <summary>
    /// Optional vars let this be used directly as a button callback.
    /// </summary>
    public void Deactivate(object[] vars = null)
    {
        if (active)
        {
            active = false;
            container.SetActive(false);
        }
    }

    internal bool active;
}
