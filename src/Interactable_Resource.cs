/*
 * Turns a placed marker into a harvestable resource. After a random 0–3 second delay it loads a
 * prefab by type id, finds its Normal and Exhausted children and its tile markers, then copies
 * stats, tools, drops and checks from the HarvestablesHandler template. Each Interact checks skill
 * and tool, rolls the drop table one or more times, grants items and XP, and lowers health only
 * when a landed drop consumes health. At zero health Exhausted swaps to the exhausted model and
 * queues a respawn record with the handler, and Respawn later restores the normal model and full
 * health. Non-empty visibility checks toggle the object and its minimap icon once per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class Interactable_Resource : Interactable
{
    public int health;
    public int maxHealth;
    public int typeId;
    public GameObject model_normal;
    public GameObject model_exhausted;
    public int xp;
    public int endGfx;
    /// <summary>
    /// Rebuilt from the template's harvesting items in SetupHarvestable, which clears the list
    /// first.
    /// </summary>
    public System.Collections.Generic.List<Drop> drops = new System.Collections.Generic.List<Drop>();
    /// <summary>
    /// One possible yield. dropChance is the N of a 1-in-N roll after modifiers, the amount range
    /// is inclusive at both ends, checks decide whether the entry is rolled at all, and
    /// consumeHealth makes a landed drop cost the resource one health.
    /// </summary>
    [System.Serializable]
    public class Drop
    {
        public int itemId;
        public int minAmount;
        public int maxAmount;
        /// <summary>
        /// Denominator of the drop roll: 1 always drops, and 10 drops on about one roll in ten
        /// before modifiers.
        /// </summary>
        public int dropChance;
        internal System.Collections.Generic.List<CBActions.CBCheck> checks = new System.Collections.Generic.List<CBActions.CBCheck>();
        internal bool consumeHealth;
    }

    public int hitGfx;
    public bool hitGfxLookAtPlayer;
    public Vector3 hitGfxOffset;
    public Vector3 gfxOffset;

    public int respawnTime;
    public bool disableRandomRotation;
    bool lateStart = false;

    public System.Collections.Generic.List<HarvestablesHandler.Tool> requiredTools = new System.Collections.Generic.List<HarvestablesHandler.Tool>();
    public SkillsHandler.SkillType requiredSkill;
    /// <summary>
    /// Copied from the template and played by Exhausted when nonzero.
    /// </summary>
    int endSfx = 0;
    public int requiredLevel;
    /// <summary>
    /// Copied from the template and played once per roll that yields loot, when nonzero.
    /// </summary>
    int receiveItemSfx = 0;

    /// <summary>
    /// Replaced from the template in SetupHarvestable. A non-empty list starts the once-per-second
    /// VisibilityCheck.
    /// </summary>
    public List<CBActions.CBCheck> visibilityChecks = new List<CBActions.CBCheck>();
    public bool hideMinimap;

    /// <summary>
    /// Setup waits a random 0–3 seconds, which spreads the prefab loading of many resources over
    /// time. base.Start runs at the end of DelayedSetup rather than here.
    /// </summary>
    public override void Start()
    {
        Invoke("DelayedSetup", Utils.Random(0f, 3f));
    }

    /// <summary>
    /// Acts only on a change of state, so the icon is added once when the object shows and removed
    /// once when it hides.
    /// </summary>
    void VisibilityCheck()
    {
        if (CBActions.instance.CheckCBChecks(visibilityChecks, this))
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                AddMinimapIcon();
            }
        }
        else
        {
            if (gameObject.activeInHierarchy)
            {
                UI_Minimap.instance.RemoveMapIcon(transform, UI_Minimap.MapIconType.resource);
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Order matters. The prefab must be spawned and its Normal and Exhausted children found before
    /// the respawn check and SetupHarvestable use them. base.Start runs last, after
    /// interactPositions has been filled from the prefab's tile markers.
    /// </summary>
    void DelayedSetup()
    {
        if (model_normal != null)
        {
            // Any model assigned in the scene is discarded, and the prefab loaded from
            // Harvestables/<typeId> replaces it.
            Destroy(model_normal);
        }

        // If no prefab exists at that path, Resources.Load returns null and Instantiate throws.
        GameObject newModel = Instantiate(Resources.Load<GameObject>("Harvestables/" + typeId.ToString()), transform);
        
        if(!disableRandomRotation)transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f);
        // Matching is by exact child name at any depth, and the last match found wins. The prefab
        // must contain children named Normal and Exhausted, because both are used unguarded below.
        foreach (Transform t in newModel.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name == "Normal")
            {
                model_normal = t.gameObject;
            }
            if (t.gameObject.name == "Exhausted")
            {
                model_exhausted = t.gameObject;
            }
        }

        foreach (TileMarker t in newModel.GetComponentsInChildren<TileMarker>())
        {
            interactPositions.Add(t.transform);
        }

        model_exhausted.SetActive(false);

        // This only logs. Setup continues either way.
        if (model_normal.GetComponentInChildren<Collider>() == null)
        {
            Debug.LogError("Harvestable " + typeId.ToString() + " missing collider!!!!! add to resources/harvestables/" + typeId.ToString() + " > Normal");
        }

        // The handler tracks respawns by position, so a resource exhausted before this object
        // finished loading starts in its exhausted state.
        if (HarvestablesHandler.instance.IsRespawning(transform.position))
        {
            model_normal.GetComponentInChildren<Collider>().enabled = false;
            model_exhausted.SetActive(true);
            model_normal.SetActive(false);
        }

        SetupHarvestable();

        // objectInteractAnimation was just copied from the template by SetupHarvestable, which is
        // why this runs after it.
        if(objectInteractAnimation != 0)eAnimator = newModel.GetComponent<EasyAnimator>();
        

        base.Start();
    }

    public override void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
        }


        base.Update();
    }

    public override void OnDrawGizmos()
    {

    }

    /// <summary>
    /// With no template for typeId it returns at once: the resource isn't registered with the
    /// handler and keeps its default fields. Otherwise it registers, copies the template, builds
    /// drops and schedules the minimap icon.
    /// </summary>
    public void SetupHarvestable()
    {
        HarvestablesHandler.HarvestableTemplate template = HarvestablesHandler.instance.GetTemplate(typeId);

        if (template == null) return;

        HarvestablesHandler.instance.resources.Add(this);

        this.repeatOnFinish = true;
        this.drops.Clear();

        // A null or empty template action name keeps the inherited actionName.
        if (template.actionName != null && template.actionName != "") this.actionName = template.actionName;

        if (template != null)
        {
            interactTime = template.harvestTime;

            // Without a separate hit time, hits land at the same interval as the whole harvest
            // time.
            if (template.hitTime != 0) interactDelay = template.hitTime; else interactDelay = template.harvestTime;
            endGfx = template.endGfx;

            // The int overload excludes the upper bound. minHealth 3 and maxHealth 6 give 3, 4 or
            // 5, and equal bounds give that value.
            maxHealth = Random.Range(template.minHealth, template.maxHealth);
            health = maxHealth;
            requiredTools = template.tools;
            objectName = template.name;
            requiredSkill = template.skill;
            noOutline = (bool)template.noHighlight;
            endSfx = (int)template.endSfx;
            hideMinimap = template.hideMinimap;
            requiredLevel = template.level;
            receiveItemSfx = (int)template.receiveItemSfx;
            anim = template.animation;

            objectInteractAnimation = template.takehitanimation;
            sound = (int)template.takehitSfx;

            respawnTime = template.respawnTime;

            customInteractDistance = template.customInteractDistance;
            noLeftClickInteract = (bool)template.noLeftClickInteract;

            visibilityChecks = CBActions.instance.CreateCBChecks(template.visibilityChecks);

            // If both a pickaxe and a hatchet are listed, the hatchet settings win because they
            // are applied second.
            if (requiredTools.Contains(HarvestablesHandler.Tool.pickaxe))
            {
                hitGfx = 22;
                hitGfxLookAtPlayer = true;
                hitGfxOffset = new Vector3(0, 1, 1.5f);
            }
            if (requiredTools.Contains(HarvestablesHandler.Tool.hatchet))
            {
                hitGfx = 49;
                hitGfxLookAtPlayer = true;
                hitGfxOffset = new Vector3(0, 1, 1.25f);
            }

            foreach (HarvestingItem hi in template.harvestingItems)
            {

                drops.Add(new Drop { itemId = hi.itemTypeId, dropChance = hi.dropRate, maxAmount = hi.maxAmount, minAmount = hi.minAmount, checks = hi.generatedChecks , consumeHealth = hi.consumehealth });
            }

            // With visibility checks, the icon is added within a second and visibility is
            // re-checked every second after a 2 second wait. Otherwise the icon is added after 3–8
            // seconds.
            if (visibilityChecks.Count > 0)
            {
                Invoke("AddMinimapIcon",  Utils.Random(0f, 1f));
                InvokeRepeating("VisibilityCheck", 2f, 1f);
            }
            else
            {
                Invoke("AddMinimapIcon", Utils.Random(3f, 8f));
            }
        }
    }

    /// <summary>
    /// hideMinimap suppresses the icon for both the fish and resource types.
    /// </summary>
    void AddMinimapIcon()
    {
        if (requiredTools.Contains(HarvestablesHandler.Tool.fishingrod))
        {
            if (!hideMinimap) UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.fish, objectName);
        }
        else
        {
            if (!hideMinimap) UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.resource, objectName);
        }
    }

    /// <summary>
    /// Undoes Exhausted. The collider search includes inactive children because the normal model is
    /// hidden at this point, and health refills to the same maxHealth rolled at setup.
    /// </summary>
    public void Respawn()
    {
        model_normal.GetComponentInChildren<Collider>(true).enabled = true;
        model_exhausted.SetActive(false);
        model_normal.SetActive(true);
        health = maxHealth;

        AddMinimapIcon();
    }

    /// <summary>
    /// Checks run in order. An empty tool list accepts anything, even a null item. Otherwise a null
    /// item fails, item type 872 passes, and any other item needs a listed tool kind and a level of
    /// at least requiredLevel - 30. For example, requiredLevel 45 accepts a matching tool of level
    /// 15 or more.
    /// </summary>
    bool IsValidTool(ItemHandler.Item item)
    {
        if (requiredTools.Count == 0) return true;
        if (item == null) return false;
        if (item.typeId == 872) return true;

        int requiredToolLevel = requiredLevel - 30;

        if (!requiredTools.Contains(item.tool)) return false;
        if (item.level < requiredToolLevel) return false;
        return true;
    }

    /// <summary>
    /// Besides answering, this shows chat bubbles on failure and may equip a tool from the
    /// inventory.
    /// </summary>
    public override bool CanInteract()
    {
        if (requiredSkill != SkillsHandler.SkillType.none && Player.instance.levels.GetSkill(requiredSkill).GetLevel() < requiredLevel)
        {

            string chatMsg = "You need level " + requiredLevel.ToString() + " in " + SkillsHandler.instance.GetSkillName(requiredSkill) + " to gather this resource.";

            UI_NPCChatBubbles.instance.AddChatBubble(chatMsg, transform, 1.5f, 0f, 0f, true);
            return false;
        }

        int requiredToolLevel = requiredLevel - 30;

        if (requiredTools.Count > 0 && !IsValidTool(Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon)))
        {
            // Every valid tool found is equipped in turn, so the last valid slot scanned ends up
            // equipped.
            foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
            {
                if (IsValidTool(slot.GetItem()))
                {
                    Player.instance.equipment.EquipItem(slot.itemId);

                }
            }
            // Re-checks after the auto-equip attempt. The message names only the first required
            // tool and adds the level only when it is above 1.
            if (!IsValidTool(Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon)))
            {
                string levelRequirementChatMsg = "";
                if (requiredToolLevel > 1)
                {
                    levelRequirementChatMsg = ", level " + requiredToolLevel.ToString() + " or higher";
                }

                UI_NPCChatBubbles.instance.AddChatBubble("You don't have a tool required to gather this resource (" + HarvestablesHandler.instance.GetToolName(requiredTools[0]) +levelRequirementChatMsg + ")", transform, 1.5f, true);
                return false;
            }
        }

        return true;
    }

    public override bool Interact()
    {
        // While an item is being used on the resource, harvesting is skipped and only the base
        // interaction runs.
        if (UI_Inventory.instance.usingItem) { base.Interact(); return true; }


        if (!CanInteract()) return false;

        if (health > 0)
        {
            // While weapon item 872 is equipped, drops still show notifications but aren't added
            // to the inventory, and health is never consumed.
            bool cheater = Player.instance.equipment.GetEquippedItemId(ItemHandler.ItemType.weapon) == 872;



            // Read once before the loop, so rolls after the star is removed still get the star
            // bonus.
            int bonusStarValue = BonusStars.instance.GetStarValue(this);
            // lootRolls is how many times the whole drop table is rolled on this hit. A trait adds
            // its extra rolls on a random value above 95, and buffs add more for mining and
            // fishing on a value above 50.
            int lootRolls = 1;
            if(Traits.instance.GetHarvestableLootExtraRolls(requiredSkill) > 0)
            {
                if (Utils.Random() > 95)
                {
                    AudioHandler.instance.Play2DSound(832);
                    lootRolls += Traits.instance.GetHarvestableLootExtraRolls(requiredSkill);
                }

            }
            // This adds the trait's extra-roll count, so without that trait the buff adds nothing
            // even though the message still shows.
            if (requiredSkill == SkillsHandler.SkillType.mining && Player.instance.buffs.HasBuff(66)){
                if (Utils.Random() > 50)
                {
                    lootRolls += Traits.instance.GetHarvestableLootExtraRolls(requiredSkill);
                    UI_Chatbox.instance.AddChatMessage("Your efforts have been blessed by the Stone Father.", UI_Chatbox.MessageType.gameplay);
                }
            }

            if (requiredSkill == SkillsHandler.SkillType.fishing && Player.instance.buffs.HasBuff(71))
            {
                if (Utils.Random() > 50)
                {
                    lootRolls++;
                }
            }
            if (requiredSkill == SkillsHandler.SkillType.fishing && Player.instance.buffs.HasBuff(74))
            {
                if (Utils.Random() > 50)
                {
                    lootRolls++;
                    lootRolls++;
                }
            }

            // Each roll walks every drop, so several drops can land in one roll. XP is granted and
            // health consumed at most once per roll.
            for (int rolls = 0; rolls < lootRolls; rolls++)
            {
                bool receivedLoot = false;
                bool consumeHealth = false;
                foreach (Drop drop in drops)
                {
                    if (CBActions.instance.CheckCBChecks(drop.checks, this))
                    {
                        // Shrinks the 1-in-N denominator. Each bonus star takes 20%, and each tool
                        // level and each skill level above requiredLevel takes 1%, while levels
                        // below it raise the denominator. For example, one star with tool and
                        // skill at requiredLevel gives 0.8, so 1-in-50 becomes 1-in-40.
                        float dropRateModifier = 1;
                        if (bonusStarValue > 0)
                        {
                            dropRateModifier = dropRateModifier - (bonusStarValue * 0.2f);
                        }

                        ItemHandler.Item currentWeaponItem = Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).GetItem();
                        if (requiredTools.Count > 0 && currentWeaponItem != null && requiredTools.Contains(currentWeaponItem.tool))
                        {
                            dropRateModifier = dropRateModifier - (0.01f * (currentWeaponItem.level - requiredLevel));
                        }
                        if (requiredSkill != SkillsHandler.SkillType.none)
                        {
                            dropRateModifier = dropRateModifier - (0.01f * (Player.instance.levels.GetSkill(requiredSkill).GetLevel() - requiredLevel));
                        }

                        // A modifier pushed to zero or below clamps to 0, and Random.Range(0, 0)
                        // returns 0, so the drop always lands.
                        int dropChance = Mathf.Clamp((int)(drop.dropChance * dropRateModifier), 0, int.MaxValue);
                        // Keeps a guaranteed drop guaranteed when an under-levelled player's
                        // modifier above 1 would otherwise raise its denominator.
                        if (drop.dropChance == 1) dropChance = 1;

                        int rng = UnityEngine.Random.Range(0, dropChance);
                        if (CBDebug.instance.showRng)
                        {
                            UI_NPCChatBubbles.instance.AddChatBubble(rng.ToString() + " (" + dropChance.ToString() + ")", transform);
                        }
                        if (rng == 0)
                        {
                            // The +1 makes the maximum inclusive, so min 1 and max 3 yield 1, 2 or
                            // 3.
                            int dropAmount = UnityEngine.Random.Range(drop.minAmount, drop.maxAmount + 1);

                            // When the items won't fit, the queued commands are cleared, which
                            // ends the repeat. The add below still runs.
                            if (!UI_Inventory.instance.CanAddItem(drop.itemId, dropAmount))
                            {
                                Player.instance.commands.ClearCommands();
                            }
                            if (!cheater)
                            {
                                UI_Inventory.instance.AddItem(drop.itemId, dropAmount);
                                Events.instance.TriggerHarvestItem(drop.itemId);
                                Traits.instance.OnHarvest(this);
                            }

                            UI_Notifications.instance.ShowItemReceivedNotification(drop.itemId, Player.instance.transform, transform.position + new Vector3(0, 1, 0));
                            receivedLoot = true;

                            if (drop.consumeHealth)
                            {
                                consumeHealth = true;
                            }
                        }

                    }
                }

                if (receivedLoot)
                {
                    if (bonusStarValue > 0) BonusStars.instance.AddXpBuff(requiredLevel, bonusStarValue);
                    // The star is consumed on the first roll with loot.
                    if (bonusStarValue > 0) BonusStars.instance.RemoveStar(this);

                    if (cheater)  consumeHealth = false;

                    // This compares against the enum's zero value. With buff 78, a random value
                    // above 67 spares the health.
                    if (requiredSkill == 0)
                    {
                        if (Player.instance.buffs.HasBuff(78))
                        {
                            if (Utils.Random() > 67)
                            {
                                consumeHealth = false;
                            }
                        }
                    } 

                    // At most one health is taken per roll, however many consuming drops landed.
                    if (consumeHealth) health--;
 
      
                    if (receiveItemSfx != 0) AudioHandler.instance.PlaySound(receiveItemSfx, transform.position);

                    if (requiredSkill == SkillsHandler.SkillType.mining) UI_TutorialTips.instance.ShowTip(15);

                    float bonusxpmultiplier = 1;
                    // Stars multiply XP by twice their count: one star doubles it and two
                    // quadruple it.
                    if (bonusStarValue > 0) bonusxpmultiplier = bonusStarValue * 2;
                    if (xp != 0)
                    {
                        Player.instance.levels.AddXp(requiredSkill, (int)(xp * bonusxpmultiplier));
                    }
                    else
                    {
                        // Without a fixed xp value, the handler's amount for this skill and level
                        // is used. It is truncated, then multiplied by each type-67 buff for this
                        // skill and by every equipped item's boost for it, truncating after each
                        // item boost.
                        float xpGain = (int)(HarvestablesHandler.instance.GetHarvestingXp(requiredSkill, requiredLevel) * bonusxpmultiplier);

                        foreach (UnitBuffs.Buff b in Player.instance.buffs.buffs)
                        {
                            if (b.typeId == 67 && requiredSkill == b.skill) xpGain = b.amount * xpGain;
                        }

                        foreach (ItemHandler.Item i in Player.instance.equipment.GetAllEquippedItemsList())
                        {
                            if(i != null) foreach (ItemHandler.Item.ItemXpBoost boost in i.itemXpBoosts)
                                {
                                    if (boost.skillType == requiredSkill) xpGain = (int)(xpGain * boost.multiplier);
                                }
                        }

                        Player.instance.levels.AddXp(requiredSkill, xpGain);
                    }
                }
            }
                // The hit effect plays on every successful hit, even without loot. Look-at effects
                // are placed from the player's facing, with the offset's z taken as forward
                // distance and x as sideways distance.
                if (hitGfx != 0)
            {
                if (hitGfxLookAtPlayer)
                {
                    GFXHandler.instance.PlayEffectLookAt(hitGfx, Player.instance.transform.position + new Vector3(0, hitGfxOffset.y, 0) + Player.instance.transform.forward * hitGfxOffset.z + Player.instance.transform.right * hitGfxOffset.x, Player.instance.transform.position);
                }
                else
                {
                    GFXHandler.instance.PlayEffect(hitGfx, transform.position + hitGfxOffset);
                }
            }

            if (health <= 0)
            {
                Exhausted();
            }
        }
        else
        {
            return false;
        }

        base.Interact();
        return true;
    }

    /// <summary>
    /// Removes the icon under the resource type and disables the collider so the node can't be hit
    /// again. A respawnTime of 0 or less is recorded as -1, and the recorded position is what
    /// DelayedSetup checks on load.
    /// </summary>
    public void Exhausted()
    {
        UI_Minimap.instance.RemoveMapIcon(transform, UI_Minimap.MapIconType.resource);
        model_normal.GetComponentInChildren<Collider>().enabled = false;
        if (endGfx != 0) GFXHandler.instance.PlayEffect(endGfx, transform.position + gfxOffset).transform.rotation = transform.rotation;
        if (endSfx != 0) AudioHandler.instance.PlaySound(endSfx, transform.position);
        model_exhausted.SetActive(true);
        model_normal.SetActive(false);
        HarvestablesHandler.instance.respawning.Add(new HarvestablesHandler.Respawning { id = typeId, pos = transform.position, time = respawnTime > 0 ? respawnTime : -1 });
    }
}
