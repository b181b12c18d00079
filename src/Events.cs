/*
 * Loads scripted event definitions from text files and dispatches them when gameplay code reports
 * that something happened. LoadActions turns each non-comment line into a CBEvent. The first
 * space-separated token names the ActionType, the checks, actions and failedactions tokens are
 * parsed by CBActions, and every other key=value token is kept as a string attribute. Each Trigger
 * method walks the whole actions list and filters by type and by attributes such as NpcTypeId or
 * ItemId. It then asks CBActions.instance.CheckCBChecks and runs the event's actions through
 * ExecuteCBActions. CBActions.instance must exist before loading, and the NPC triggers expose the
 * NPC in CBActions.selectedNpc only while its actions run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Events : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several Events components exist, the last one to wake becomes the shared
    /// instance.
    /// </summary>
    public static Events instance;

    /// <summary>
    /// Every loaded event, in file order and then line order. Each trigger walks this list from the
    /// start, so earlier events run first, and in the boolean triggers that return on the first hit
    /// they can hide later ones.
    /// </summary>
    public List<CBEvent> actions = new List<CBEvent>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Compares case-insensitively against every enum name, so "npcdeath" and "NPCDEATH" both give
    /// NpcDeath. Any text that names no member, including the empty string from a blank line, falls
    /// back to ActionType.none.
    /// </summary>
    public static ActionType GetActionTypeFromString(string s)
    {
        foreach(ActionType a in Enum.GetValues(typeof(ActionType)))
        {
            if(a.ToString().ToLower() == s.ToLower())
            {
                return a;
            }
        }

        return ActionType.none;
    }

    /// <summary>
    /// Loading waits for this call instead of running in Awake or Start, so the caller decides the
    /// order; parsing needs CBActions.instance to be set.
    /// </summary>
    public void ManualStart()
    {
        LoadActions();
    }

    /// <summary>
    /// Reloads from scratch: the list is emptied first, so calling this again replaces the events
    /// instead of appending to them.
    /// </summary>
    public void LoadActions()
    {
        actions.Clear();

        // Reads every file named Events*.txt under Application.dataPath/Data/XMLs/Events; if the
        // folder is missing, Directory.GetFiles throws.
        foreach(string filePath in System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/Events"), "Events*.txt"))
        {
            // Lines are split on '\n' only, and each line becomes exactly one event.
            foreach(string s in new TextAsset(System.IO.File.ReadAllText(filePath)).text.Split('\n'))
            {
                // Only lines starting with // are skipped; a blank line still becomes an event of
                // type none with no attributes.
                if(s.StartsWith("//"))
                {
                    continue;
                }

                
                // Tokens are separated by single spaces, so a quoted value that contains spaces is
                // broken into several tokens and has to be rebuilt from the raw line s below.
                string[] split = s.Split(' ');
                CBEvent cbEvent = new CBEvent();

                // The first token is always read as the type name.
                cbEvent.actionType = GetActionTypeFromString(split[0]);

                foreach(string s2 in split)
                {
                    if(s2.StartsWith("checks"))
                    {
                        // The prefix test omits '=', but Remove strips "checks=".Length
                        // characters, so the token is expected to read checks=....
                        cbEvent.checks = CBActions.instance.CreateCBChecks(s2.Remove(0, "checks=".Length));
                    }
                    else if(s2.StartsWith("actions"))
                    {
                            // A quoted list is rebuilt character by character from the whole line,
                            // because the spaces inside the quotes split it across several tokens.
                            if(s2.Contains("\""))
                            {
                                // Keeps the text before the quote, normally "actions=", so the
                                // Remove below can strip the key exactly as in the unquoted
                                // branch.
                                string newString = s2.Split('"')[0];
                                bool readCommas = false;

                                // Copies every character after the first double quote in the line
                                // up to the next one, turning ',' into '>' and '-' into '<'.
                                // Example: actions="a b,c-d" gives newString "actions=a b>c<d",
                                // and CreateCBActions receives "a b>c<d".
                                foreach(char c in s)
                                {
                                    if(readCommas)
                                    {
                                        if(c == '\"')
                                        {
                                            break;
                                        }

                                        if(c == ',')
                                        {
                                            newString += '>';
                                        }
                                        else if(c == '-')
                                        {
                                            newString += '<';
                                        }
                                        else
                                        {
                                            newString += c.ToString();
                                        }
                                    }

                                    // The quote test comes after the copy step, so the opening
                                    // quote itself is never appended.
                                    if(c == '\"')
                                    {
                                        readCommas = true;
                                    }
                                }

                                cbEvent.actions = CBActions.instance.CreateCBActions(newString.Remove(0, "actions=".Length));
                            }
                            else
                            {
                                // Unquoted form: everything after "actions=" is passed on
                                // unchanged, without the ',' and '-' translation.
                                cbEvent.actions = CBActions.instance.CreateCBActions(s2.Remove(0, "actions=".Length));
                            }
                    }
                    else if(s2.StartsWith("failedactions"))
                    {
                            // Same rebuild as for actions, except that the scan starts at this
                            // token's own position in the line.
                            if(s2.Contains("\""))
                            {
                                string newString = s2.Split('"')[0];
                                bool readCommas = false;
                                // lengths becomes the character offset in s where the
                                // failedactions token starts: the length of each earlier token
                                // plus the one space after it. Example: for UseItem ItemId=3
                                // failedactions="x,y" it is 8 + 9 = 17.
                                int lengths = 0;
                                foreach(string s3 in split)
                                {
                                    if(s3.StartsWith("failedactions"))
                                    {
                                        break;
                                    }

                                    lengths += s3.Length + 1;
                                }

                                int counter = 0;
                                foreach(char c in s)
                                {
                                    // Characters before that offset are ignored, so a quoted
                                    // actions list earlier on the same line cannot be read as this
                                    // one.
                                    if(counter >= lengths)
                                    {
                                        if(readCommas)
                                        {
                                            if(c == '\"')
                                            {
                                                break;
                                            }

                                            if(c == ',')
                                            {
                                                newString += '>';
                                            }
                                            else if(c == '-')
                                            {
                                                newString += '<';
                                            }
                                            else
                                            {
                                                newString += c.ToString();
                                            }
                                        }

                                        if(c == '\"')
                                        {
                                            readCommas = true;
                                        }
                                    }
                                    
                                    counter++;
                                }

                                cbEvent.failedActions = CBActions.instance.CreateCBActions(newString.Remove(0, "failedactions=".Length));
                            }
                            else
                            {
                                cbEvent.failedActions = CBActions.instance.CreateCBActions(s2.Remove(0, "failedactions=".Length));
                            }
                    }
                    else if(s2.Contains("="))
                    {
                        // Any other token containing '=' becomes an attribute. The key is the text
                        // before the first '=', and the value is the text between the first and
                        // second '=', so a=b=c stores a → b. If a key repeats within one line,
                        // Dictionary.Add throws and the rest of the load stops.
                        cbEvent.attributes.Add(s2.Split('=')[0], s2.Split('=')[1]);
                    }
                }
                
                // The event is added even when its type is none or none of its tokens matched.
                actions.Add(cbEvent);
            }
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Fires VarUpdated events whose Var list contains id. An event with a Value attribute fires
    /// only when value equals it; one without Value fires for any value.
    /// </summary>
    internal void TriggerVarUpdated(string id, int value)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.VarUpdated)
            {
                // Every VarUpdated event must define Var, because GetAttributeListString reads the
                // dictionary by indexer and throws KeyNotFoundException for a missing key.
                if(c.GetAttributeListString("Var").Contains(id))
                {
                    if(c.HasAttribute("Value"))
                    {
                        if(c.GetAttributeInt("Value") != value)
                        {
                            continue;
                        }
                    }

                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Map holds one or more x,y cells separated by '|', and the event fires when pos equals one of
    /// them. Example: Map=3,4|5,6 with pos (5,6) matches the second cell. A cell listed twice fires
    /// the event twice.
    /// </summary>
    internal void TriggerEnterMap(Vector2 pos)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.EnterMap)
            {
                foreach(string s in c.GetAttributeString("Map").Split('|'))
                {
                    // Each cell needs both coordinates; a cell without a comma makes the [1] index
                    // throw.
                    int x = Utils.StringToInt(s.Split(',')[0]);
                    int y = Utils.StringToInt(s.Split(',')[1]);

                    if(x == pos.x && y == pos.y)
                    {
                        if(CBActions.instance.CheckCBChecks(c.checks, this))
                        {
                            CBActions.instance.ExecuteCBActions(c.actions);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Item is read as a single int here, unlike the list-valued Item used by the harvest and loot
    /// triggers.
    /// </summary>
    public void TriggerConsumableItem(int itemId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.ConsumeItem)
            {
                if(c.GetAttributeInt("Item") == itemId)
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty option matches only events without an option attribute, since GetAttributeString
    /// returns "" for a missing key.
    /// </summary>
    public bool TriggerNpcCombatInteract(NPC n)
    {
        return TriggerNpcCombatInteract(n, "");
    }
    /// <summary>
    /// Every matching event runs, not only the first; the result is true if at least one of them
    /// passed its checks.
    /// </summary>
    public bool TriggerNpcCombatInteract(NPC n, string customOption)
    {
        bool ret = false;

        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.NpcCombatInteract)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(n.npcTypeId))
                {
                    if(customOption == c.GetAttributeString("option"))
                    {
                        if(CBActions.instance.CheckCBChecks(c.checks, this))
                        {
                            // The NPC is exposed to the actions through selectedNpc only while
                            // they execute, and it is reset to null afterwards.
                            CBActions.instance.selectedNpc = n;
                            CBActions.instance.ExecuteCBActions(c.actions);
                            CBActions.instance.selectedNpc = null;

                            ret = true;
                        }
                    }
                }
            }
        }

        return ret;
    }

    public void TriggerPlayerKilledByNpc(NPC n)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.PlayerKilledByNpc)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(n.npcTypeId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.selectedNpc = n;
                        CBActions.instance.ExecuteCBActions(c.actions);
                        CBActions.instance.selectedNpc = null;
                    }
                }
            }
        }
    }

    public void TriggerHarvestItem(int itemTypeId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.HarvestItem)
            {
                // Item is a list here, so one event can cover several item types.
                if(c.GetAttributeListInt("Item").Contains(itemTypeId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    public void TriggerLootItem(int itemTypeId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.LootItem)
            {
                if(c.GetAttributeListInt("Item").Contains(itemTypeId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches like TriggerNpcCombatInteract but for NpcInteract events, and the caller always has
    /// to pass the option.
    /// </summary>
    public bool TriggerNpcInteract(NPC n, string customOption)
    {
        bool ret = false;
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.NpcInteract)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(n.npcTypeId))
                {
                    if(customOption == c.GetAttributeString("option"))
                    {
                        if(CBActions.instance.CheckCBChecks(c.checks, this))
                        {
                            CBActions.instance.selectedNpc = n;
                            CBActions.instance.ExecuteCBActions(c.actions);
                            CBActions.instance.selectedNpc = null;

                            ret = true;
                        }
                    }
                }
            }
        }

        return ret;
    }

    

    /// <summary>
    /// When checks fail, UseItem events run failedActions even if that list is empty; every
    /// matching event is handled and none stops the loop.
    /// </summary>
    public void TriggerUseItemAbility(int itemId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.UseItem)
            {
                if(c.GetAttributeListInt("ItemId").Contains(itemId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                    else
                    {
                        CBActions.instance.ExecuteCBActions(c.failedActions);
                    }
                }
            }
        }
    }

    public void TriggerBuyItem(int itemId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.BuyItem)
            {
                if(c.GetAttributeListInt("ItemId").Contains(itemId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    public void TriggerNpcDeath(NPC n)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.NpcDeath)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(n.npcTypeId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.selectedNpc = n;
                        CBActions.instance.ExecuteCBActions(c.actions);
                        CBActions.instance.selectedNpc = null;
                    }
                }
            }
        }
    }

    internal void TriggerCraftItem(int selectedItemId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.CraftItem)
            {
                if(c.GetAttributeListInt("ItemId").Contains(selectedItemId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles two event types in one pass: NpcKilledByPlayer is matched by NpcTypeId, and
    /// NpcTagKilledByPlayer by the names of the dead NPC's unit tags.
    /// </summary>
    public void TriggerNpcKilledByPlayer(NPC n)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.NpcKilledByPlayer)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(n.npcTypeId))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        // ActionNpcTypeId switches the selected NPC from the victim to one found
                        // by NPCHandler; if none is found, the actions are skipped.
                        if(c.HasAttribute("ActionNpcTypeId"))
                        {
                            NPC n2 = NPCHandler.instance.GetNpcByTypeId(c.GetAttributeInt("ActionNpcTypeId"));
                            if(n2 != null)
                            {
                                CBActions.instance.selectedNpc = n2;
                                CBActions.instance.ExecuteCBActions(c.actions);
                                CBActions.instance.selectedNpc = null;
                            }
                        }
                        else
                        {
                            CBActions.instance.selectedNpc = n;
                            CBActions.instance.ExecuteCBActions(c.actions);
                            CBActions.instance.selectedNpc = null;
                        }
                    }
                }
            }
            else if(c.actionType == ActionType.NpcTagKilledByPlayer)
            {
                // Each tag of the NPC is tested on its own, so an NPC with two tags listed in Tag
                // runs the event, checks included, twice.
                foreach(int tag in n.unitTags)
                {
                    if(c.GetAttributeListString("Tag").Contains(UnitTags.GetName(tag)))
                    {
                        if(CBActions.instance.CheckCBChecks(c.checks, this))
                        {
                            if(c.HasAttribute("ActionNpcTypeId"))
                            {
                                NPC n2 = NPCHandler.instance.GetNpcByTypeId(c.GetAttributeInt("ActionNpcTypeId"));
                                if(n2 != null)
                                {
                                    CBActions.instance.selectedNpc = n2;
                                    CBActions.instance.ExecuteCBActions(c.actions);
                                    CBActions.instance.selectedNpc = null;
                                }
                            }
                            else
                            {
                                CBActions.instance.selectedNpc = n;
                                CBActions.instance.ExecuteCBActions(c.actions);
                                CBActions.instance.selectedNpc = null;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one event handles the pair, so at most one event runs per call. An
    /// event whose checks fail and that has no failedActions is passed over, and the search goes
    /// on.
    /// </summary>
    public bool TriggerUseItemOnItem(int item1, int item2)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.UseItemOnItem)
            {
                // The pair is matched in either order: Item1=4 and Item2=7 fire for (4,7) and for
                // (7,4).
                List<int> items = new List<int>();
                items.Add(item1);
                items.Add(item2);

                List<int> reqItems = new List<int>();
                reqItems.Add(c.GetAttributeInt("Item1"));
                reqItems.Add(c.GetAttributeInt("Item2"));

                bool condition = true;
                foreach(int i in reqItems)
                {
                    if(!items.Contains(i))
                    {
                        condition = false;
                    }
                }
                    
                if(condition)
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                        return true;
                    }
                    else if(c.failedActions.Count > 0)
                    {
                        CBActions.instance.ExecuteCBActions(c.failedActions);
                        return true;
                    }
                }
            }
            else if(c.actionType == ActionType.UseItemCategoryOnItem)
            {
                // Fires when one item belongs to Category and the other is exactly Item, in either
                // order; GetItem is called on both ids, so both must resolve to items.
                ItemHandler.ItemCategory cat = ItemHandler.instance.GetItemCategoryByName(c.GetAttributeString("Category"));
                int i = c.GetAttributeInt("Item");

                if((ItemHandler.instance.GetItem(item1).itemCategory.Contains(cat) && item2 == i) || (ItemHandler.instance.GetItem(item2).itemCategory.Contains(cat) && item1 == i))
                {
                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                        return true;
                    }
                    else if(c.failedActions.Count > 0)
                    {
                        CBActions.instance.ExecuteCBActions(c.failedActions);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// NpcTypeId and ItemId are single ints here, compared with npcId and itemId. As in
    /// TriggerUseItemOnItem, the first handled event ends the search.
    /// </summary>
    public bool TriggerUseItemOnNpc(int itemId, int npcId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.UseItemOnNpc)
            {
                if(c.GetAttributeInt("NpcTypeId") == npcId)
                {
                    if(c.GetAttributeInt("ItemId") == itemId)
                    {
                        if(CBActions.instance.CheckCBChecks(c.checks, this))
                        {
                            CBActions.instance.ExecuteCBActions(c.actions);
                            return true;
                        }
                        else if(c.failedActions.Count > 0)
                        {
                            CBActions.instance.ExecuteCBActions(c.failedActions);
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// QuestPhase is an optional filter; without it, the event fires on every update of QuestId.
    /// </summary>
    public void TriggerQuestUpdate(int questId, int questPhase)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.QuestUpdate)
            {
                if(c.GetAttributeInt("QuestId") == questId)
                {
                    if(c.HasAttribute("QuestPhase"))
                    {
                        if(c.GetAttributeInt("QuestPhase") != questPhase)
                        {
                            continue;
                        }
                    }

                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// QuestTimerId is an optional string filter that applies after the QuestId match.
    /// </summary>
    public void TriggerQuestTimerEnd(QuestHandler.QuestTimer qt)
    {
        int questId = qt.questId;
        string questTimerId = qt.timerId;
        Debug.Log("quest timer end " + questId + ", " + questTimerId);

        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.QuestTimerEnd)
            {
                if(c.GetAttributeInt("QuestId") == questId)
                {
                    if(c.HasAttribute("QuestTimerId"))
                    {
                        if(c.GetAttributeString("QuestTimerId") != questTimerId)
                        {
                            continue;
                        }
                    }

                    if(CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        CBActions.instance.ExecuteCBActions(c.actions);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs every event of type a whose checks pass, ignoring all attributes.
    /// </summary>
    public void Trigger(ActionType a)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == a)
            {
                if(CBActions.instance.CheckCBChecks(c.checks, this))
                {
                    CBActions.instance.ExecuteCBActions(c.actions);
                }
            }
        }
    }

    /// <summary>
    /// Looks only at NpcInteract events for this type and at whether any of their actions has var
    /// "Dialogue". Checks and option are not evaluated, so a true result does not mean the dialogue
    /// would run now.
    /// </summary>
    internal bool NpcHasDialogueTrigger(int typeId)
    {
        foreach(CBEvent c in actions)
        {
            if(c.actionType == ActionType.NpcInteract)
            {
                if(c.GetAttributeListInt("NpcTypeId").Contains(typeId))
                {
                    foreach(CBActions.CBAction c2 in c.actions)
                    {
                        if(c2.var == "Dialogue")
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// One parsed line: its type, its raw string attributes, and the check and action lists built
    /// by CBActions. The getters parse the stored string again on every call.
    /// </summary>
    [Serializable]
    public class CBEvent
    {
        public ActionType actionType;

        /// <summary>
        /// Keys keep the spelling and case used in the file and are compared case-sensitively, so
        /// Npctypeid would not match NpcTypeId.
        /// </summary>
        public Dictionary<string, string> attributes = new Dictionary<string, string>();

        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
        public List<CBActions.CBAction> actions = new List<CBActions.CBAction>();
        /// <summary>
        /// In this class, only the UseItem, UseItemOnItem, UseItemCategoryOnItem and UseItemOnNpc
        /// triggers run this list, and only when checks fail.
        /// </summary>
        public List<CBActions.CBAction> failedActions = new List<CBActions.CBAction>();

        public bool HasAttribute(string var)
        {
            return attributes.ContainsKey(var);
        }

        /// <summary>
        /// Like the list getters, this reads by indexer, so a missing key throws
        /// KeyNotFoundException; only HasAttribute and GetAttributeString accept an absent key.
        /// </summary>
        public int GetAttributeInt(string var)
        {
            return Utils.StringToInt(attributes[var]);
        }

        public List<int> GetAttributeListInt(string var)
        {
            return Utils.StringToListInt(attributes[var]);
        }

        public string GetAttributeString(string var)
        {
            if(attributes.ContainsKey(var))
            {
                return attributes[var];
            }
            else
            {
                return "";
            }
        }

        public List<string> GetAttributeListString(string var)
        {
            return Utils.StringToListString(attributes[var]);
        }
    }

    /// <summary>
    /// The first token of an event line must match one of these names, ignoring case; unknown names
    /// map to none.
    /// </summary>
    public enum ActionType{NpcDeath, PlayerDeath, PlayerRespawn, NpcInteract, QuestUpdate, QuestTimerEnd, UseItemOnItem, UseItemOnNpc, ConsumeItem, NpcCombatInteract, none, NpcKilledByPlayer, EnterMap, VarUpdated, GrantAchievement, PlayerKilledByNpc, UseItem, CraftItem, HarvestItem, BuyItem, NpcTagKilledByPlayer, UseAbility, LootItem, UseItemCategoryOnItem}
}
