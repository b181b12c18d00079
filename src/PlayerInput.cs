/*
 * Turns the mouse into player actions once per frame. Update stops early on debug input lock,
 * death, UI, dialogue, cinematics, open windows, an unfinished load, crowd-control buffs or an
 * uncancellable attack, then casts a ray from the camera through the cursor. What follows depends
 * on the mode: debug modes label colliders, building mode places constructables, and otherwise the
 * hit object decides the cursor texture, hover text and outline, with Ctrl aiming at the nearest
 * fightable NPC and Shift showing a path marker. Clicks then open the context menu or queue
 * interact, attack and move commands in the same priority order the hover code uses. Start must
 * run before Update, because pathMarker is created there and used without a null check.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using UnityEngine.SceneManagement;
using Assets.Scripts.Handlers;
using Scripts;

public class PlayerInput : MonoBehaviour {
  /// <summary>
  /// Largest allowed distance in world units from the player to the clicked terrain point for a
  /// building to be placed; the check uses &lt;=, so exactly 8 passes.
  /// </summary>
  private int constructablePlacementRange = 8;
  public Player player;

  // Outlines
  public HighlightPlus.HighlightEffect currentOutline;

  /// <summary>
  /// One marker object reused every frame: shown for the Shift node or the Ctrl target, and parked
  /// on the cursor hit point while hidden.
  /// </summary>
  public GameObject pathMarker;
  /// <summary>
  /// Effect spawned at the last left-click move target; the old one is destroyed before a new one
  /// is spawned, so this component keeps at most one.
  /// </summary>
  public GameObject moveToMarker;

  /// <summary>
  /// Only gates the right-click menu and the left-click commands at the end of Update; hover text,
  /// outlines and building mode keep running while it is set.
  /// </summary>
  public bool disableInput = false;

  void Start()
  {
    player = GetComponent<Player>();
    // Update uses pathMarker with no null check, so this must succeed before the first Update.
    pathMarker = Instantiate(Resources.Load<GameObject>("PathMarker"));
  }

  /// <summary>
  /// ToggleInput(true) enables input and ToggleInput(false) disables it; the field stores the
  /// inverse.
  /// </summary>
  public void ToggleInput(bool b){
    if(b == false){
      disableInput = true;
    }else{
      disableInput = false;
    }
  }

  /// <summary>
  /// Each early return skips all hover, outline and click handling for the frame, leaving the
  /// outline and markers as the last processed frame left them.
  /// </summary>
  void Update () {
    if(CBDebug.instance.disableInput){
      return;
    }
    if(player.dead){
      return;
    }

    if(CBUI.instance.HoveringOverUI()){
      return;
    }
    if(CBUI.instance.mainCamera == null){
      return;
    }
    if(DialogueHandler.instance.dialogueActive){
      return;
    }
    if(CinematicMaster3000.instance.CinematicActive()){
      return;
    }
    if(UI_Crafting.instance.active){
      return;
    }
    if(UI_CharacterCreation.instance.active){
      return;
    }
    if(UI_QuestComplete.instance.active){
      return;
    }
    if(!SaveHandler.instance.loaded){
      return;
    }
    // Knockback, fear and stun each freeze mouse control for as long as the buff lasts.
    if(player.buffs.HasBuff(BuffIds.Knockback)){
      return;
    }
    if(player.buffs.HasBuff(BuffIds.Fear)){
      return;
    }
    if(player.buffs.HasBuff(BuffIds.Stun)){
      return;
    }
    // Blocks only while the current ability is flagged uncancellable and attackTimer is still
    // positive; input resumes once the timer reaches zero.
    if(player.attacks.currentAbility != null && player.attacks.currentAbility.cannotBeCancelled && player.attacks.attackTimer > 0.0f){
      return; // Cannot cancel for duration of attack
    }

    // --------------- Movement / attacks/ stuff ----------------
    RaycastHit hit;
    Ray ray = CBUI.instance.mainCamera.ScreenPointToRay (Input.mousePosition);
    // Collider debug mode casts against every layer and returns after labelling the hit, so no
    // gameplay input runs while it is on.
    if(CBDebug.instance.debugColliders && Physics.Raycast (ray, out hit, 100.0f)){
      UI_Cursor.instance.SetMouseHoverText(hit.collider.gameObject.name);

      // If flagged first render it
      PathFinderTerrain flagged = hit.collider.GetComponent<PathFinderTerrain>();
      if(flagged != null && flagged.GetComponent<Renderer>() != null){
        flagged.GetComponent<Renderer>().enabled = true;
      }

      return;
    }else if(CBDebug.instance.debugRaycast && Physics.Raycast(ray, out hit, 100.0f, LayerMask.GetMask("Default", "pf_walkable"))){
      if(hit.collider.gameObject){
        UI_Cursor.instance.SetMouseHoverText(hit.collider.gameObject.name + " (parent: " + 
          (hit.collider.gameObject.transform.parent != null ? hit.collider.gameObject.transform.parent.gameObject.name : "null") + 
           ", scene: " + hit.collider.gameObject.scene.name + ")");
      }

      // If flagged first render it
      PathFinderTerrain flagged = hit.collider.GetComponent<PathFinderTerrain>();
      if(flagged != null){
        flagged.GetComponent<Renderer>().enabled = true;
      }

      return;
    }
    else if(ConstructablesHandler.instance.buildingModeEnabled()){
      if(Input.GetMouseButtonDown(1)){
        ConstructablesHandler.instance.StopBuildingMode();
      }

      if(Input.GetMouseButtonDown(0)){
        // Place building
        Vector3? raycastHit = RaycastsHandler.instance.RaycastTerrainFromCursor(Input.mousePosition);
        if(raycastHit != null && raycastHit.HasValue){
          // Only allow buildings if building is within certain distance away
          if(Vector3.Distance(player.transform.position, (Vector3)raycastHit) <= constructablePlacementRange){
            ConstructablesHandler.instance.BuildSelectedPrefab((Vector3)raycastHit);
          }
        }else{
          Debug.LogError("invalid raycast");
        }
      }else{
        // Update placement prefab location
        Vector3? raycastHit = RaycastsHandler.instance.RaycastTerrainFromCursor(Input.mousePosition);
        if(raycastHit != null && raycastHit.HasValue){
          ConstructablesHandler.instance.UpdateConstructablePrefabPosition((Vector3)raycastHit, null);
        }else{
          // place somewhere to hide it
          ConstructablesHandler.instance.UpdateConstructablePrefabPosition(new Vector3(-100000.0f, 0.0f, -100000.0f), null);
        }
      }
    }
    // Main raycast for interactions etc
    else if(Physics.Raycast (ray, out hit, 100.0f, LayerMask.GetMask("Default", "pf_walkable"))){
      GameObject hitGameObject = hit.collider.gameObject;
      // The interactable, NPC and network player are searched up the parent chain, while loot must
      // sit on the hit collider's own object.
      Interactable interactable = hitGameObject.GetComponentInParent<Interactable>();
      Interactable_Loot loot = hitGameObject.GetComponent<Interactable_Loot>();
      NPC npc = hitGameObject.GetComponentInParent<NPC>();
      NetworkPlayer networkPlayer = hitGameObject.GetComponentInParent<NetworkPlayer>();

      // Holding either modifier suppresses the normal NPC, loot, interactable and player hover;
      // Ctrl alone switches to nearest-enemy targeting and Shift to the path marker.
      bool holdingLShift = Input.GetKey(KeyCode.LeftShift);
      bool holdingLCtrl = Input.GetKey(KeyCode.LeftControl);

      // Calculate outlines if necessary
      if (currentOutline != null && !KeyboardInputs.instance.GetKey(KeyboardInputs.HighlightObjects)){
        currentOutline.SetHighlighted(false);
        currentOutline = null;
      }

      HighlightPlus.HighlightEffect newOutline = hitGameObject.GetComponent<HighlightPlus.HighlightEffect>();
      if (newOutline == null){
        newOutline = hitGameObject.GetComponentInParent<HighlightPlus.HighlightEffect>();
      }

      // Shift suppresses the hover outline so only the path marker shows.
      if (newOutline != null && !holdingLShift){
        newOutline.SetHighlighted(true);
        currentOutline = newOutline;
      }

      // Hover branches run in the order NPC, loot, interactable, network player, Ctrl, then
      // default; the left-click section repeats this order so the hover text matches what a click
      // does.
      if(npc != null && !holdingLShift && !holdingLCtrl && (npc.interactable || npc.canFight)){ // Its a talkable npc or we can fight them
        if(UI_Inventory.instance.usingItem){
          CBUI.instance.ChangeCursorTexture(2);
          UI_Cursor.instance.SetMouseHoverText("Use " + ItemHandler.instance.GetItem(UI_Inventory.instance.usingItemSlot.itemId).GetItemName() + " - " + npc.npcName);
        }else{
          if(npc.interactable && !npc.IsInCombat()){
            CBUI.instance.ChangeCursorTexture(2);
            // mouse hover text
            if(CBDebug.instance.debug){
              UI_Cursor.instance.SetMouseHoverText("Talk to " + npc.npcName 
              + "(t:" + npc.npcTypeId + ", " + npc.uniqueId + ")");
            }else{
              List<UI_Cursor.MouseHoverLine> lines = new List<UI_Cursor.MouseHoverLine>();
              // With right-click options, the hover shows the name, a left-click Talk line, and
              // one right-click line for each option whose checks pass for this component.
              if(npc.rightClickOptions.Count > 0){
                lines.Add(new UI_Cursor.MouseHoverLine{
                  text = npc.npcName ?? ""
                });
                lines.Add(new UI_Cursor.MouseHoverLine{
                  text = "Talk to ", icon = "LeftClick"
                });
                foreach(UI_RightClickMenu.RightClickOption rOption in npc.rightClickOptions){
                  if(CBActions.instance.CheckCBChecks(rOption.checks, this)){
                    lines.Add(new UI_Cursor.MouseHoverLine{
                      text = rOption.optionName, icon = "RightClick"
                    });
                  }
                }
              }else{
                lines.Add(new UI_Cursor.MouseHoverLine{
                  text = "Talk to " + npc.npcName
                });
              }

              UI_Cursor.instance.SetMouseHoverText(lines);
            }
          }else if (npc.canFight && !npc.disableAttackOption && !npc.noLeftClickAttack){
            CBUI.instance.ChangeCursorTexture(1);
            if(CBDebug.instance.debug){
              UI_Cursor.instance.SetMouseHoverText("Attack " + npc.npcName + " (Lv. " + npc.level + ")" 
                + "(t:" + npc.npcTypeId + ", " + npc.uniqueId + ")");
            }else{
              // diff is the NPC level minus the player's combat level, and zero or below stays
              // white. Examples: diff 3 gives (1,1,0.4); diff 5 gives (1,1,0); diff 7 gives
              // (1,0.6,0); diff 10 gives (1,0,0).
              int diff = npc.level - Player.instance.GetCombatLevel();
              Color c = Color.white;
              if(diff > 0){
                if(diff > 5){
                  c = new Color(1.0f, 1.0f-(0.2f * (diff - 5)), 0.0f);
                }else{
                  c = new Color(1.0f, 1.0f, 1.0f-(0.2f * diff));
                }
              }
              UI_Cursor.instance.SetMouseHoverText("Attack " + npc.npcName + " (Lv. " + npc.level + ")", c);
            }
          }
        }
      }else if (loot != null && !holdingLShift && !holdingLCtrl){
        CBUI.instance.ChangeCursorTexture(2);
        if(UI_Inventory.instance.usingItem){
          UI_Cursor.instance.SetMouseHoverText("Use " + ItemHandler.instance.GetItem(UI_Inventory.instance.usingItemSlot.itemId).GetItemName() + " - " + ItemHandler.instance.GetItem(loot.itemId).itemName);
        }else{
          // Calculate amount of similar items on floor
          int itemCount = 1;
          // Counts other loot bags within 0.5 units of the hovered one, skipping null entries and
          // the hovered bag by uniqueLootId. Example: two neighbours in range give itemCount 3 and
          // the line "Take all 3 items".
          foreach(Interactable_Loot lb in LootHandler.instance.lootBags){
            if(lb != null && lb.uniqueLootId != loot.uniqueLootId && Vector3.Distance(loot.transform.position, lb.transform.position) < 0.5f){
              itemCount++;
            }
          }

          if(itemCount > 1){
            List<UI_Cursor.MouseHoverLine> lines = new List<UI_Cursor.MouseHoverLine>();

            lines.Add(new UI_Cursor.MouseHoverLine{
              text = ItemHandler.instance.GetItem(loot.itemId).GetItemName() ?? ""
            });
            lines.Add(new UI_Cursor.MouseHoverLine{
              text = "Take", icon = "LeftClick"
            });
            lines.Add(new UI_Cursor.MouseHoverLine{
              text = "Take all " + itemCount + " items", icon = "RightClick"
            });

            UI_Cursor.instance.SetMouseHoverText(lines);
          }else{
            UI_Cursor.instance.SetMouseHoverText("Take - " + ItemHandler.instance.GetItem(loot.itemId).GetItemName());
          }
        }

      }
      else if (interactable != null && !holdingLShift && !holdingLCtrl){
        if(interactable.noLeftClickInteract == false){
          CBUI.instance.ChangeCursorTexture(2);
          if(UI_Inventory.instance.usingItem){
            UI_Cursor.instance.SetMouseHoverText("Use " + ItemHandler.instance.GetItem(UI_Inventory.instance.usingItemSlot.itemId).GetItemName() + " - " + interactable.objectName);
          }else if(interactable is Interactable_TeleporterDoor){
            // Door text falls back in steps: action plus name, action alone, "Enter" plus name,
            // then just "Enter".
            if(interactable.actionName != ""){
              if(interactable.objectName != ""){
                UI_Cursor.instance.SetMouseHoverText(interactable.actionName + " " + interactable.objectName);
              }else{
                UI_Cursor.instance.SetMouseHoverText(interactable.actionName);
              }
            }else if(interactable.objectName != ""){
              UI_Cursor.instance.SetMouseHoverText("Enter " + interactable.objectName);
            }else{
              UI_Cursor.instance.SetMouseHoverText("Enter");
            }
          }else if(interactable is Interactable_Resource){
            Interactable_Resource res = (Interactable_Resource)interactable;
            if(interactable.actionName == ""){
              // Debug mode appends the resource's current health to the hover text.
              UI_Cursor.instance.SetMouseHoverText("Harvest " + interactable.objectName + (CBDebug.instance.debug ? "(hp: " + res.health.ToString() + ")" : ""));
            }else{
              UI_Cursor.instance.SetMouseHoverText(interactable.actionName + " - " + interactable.objectName + (CBDebug.instance.debug ? "(hp: " + res.health.ToString() + ")" : ""));
            }
          }
          else if(interactable.actionName != null && interactable.actionName != ""){
            UI_Cursor.instance.SetMouseHoverText(interactable.actionName + " - " + interactable.objectName);
          }else{
            UI_Cursor.instance.SetMouseHoverText("Interact - " + interactable.objectName);
          }
        }
      }else if(networkPlayer != null && !holdingLShift && !holdingLCtrl){ // Hovering over a network player
        if(CBDebug.instance.debug){
          UI_Cursor.instance.SetMouseHoverText(networkPlayer.playerName + " (" + networkPlayer.actorId.ToString() + ")");
        }else{
          UI_Cursor.instance.SetMouseHoverText(networkPlayer.playerName ?? "");
        }
          
      }else if (holdingLCtrl && !holdingLShift){
        // Find all closest monsters in 15m radius
        List<Transform> monstersInArea = new List<Transform>();
        foreach(NPC npcIt in NPCHandler.instance.activeNpcs){
          if(npcIt != null){
            if(Vector3.Distance(npcIt.transform.position, hit.point) < 15.0f && npcIt.canFight && !npcIt.dead && !npcIt.disableAttackOption){
              monstersInArea.Add(npcIt.transform);
            }
          }
        }

        // Find closest one
        if(monstersInArea.Count > 0){
          Transform closestEnemy = Utils.GetClosestTransform(monstersInArea.ToArray(), hit.point);

          // Change mouse to attack
          if(GameplayOptions.instance.options.showClosestWaypointMarker){
            pathMarker.SetActive(true);
          }
          // The marker eases toward the target with a factor of 10 times deltaTime, about 0.167
          // per frame at 60 fps, rather than jumping.
          pathMarker.transform.position = Vector3.Slerp(pathMarker.transform.position, closestEnemy.position, 10.0f * Time.deltaTime);

          if (currentOutline != null){
            currentOutline.SetHighlighted(false);
          }
          
          // Any earlier outline is unhighlighted first so only the chosen enemy stays outlined.
          currentOutline = closestEnemy.GetComponentInChildren<HighlightPlus.HighlightEffect>();
          currentOutline.SetHighlighted(true);
          CBUI.instance.ChangeCursorTexture(1);
        }else{
          CBUI.instance.ChangeCursorTexture(4);
          pathMarker.SetActive(false);
        }
      }
      else{
        if(holdingLShift){
          CBUI.instance.ChangeCursorTexture(3);

          RaycastHit locHit;
          // Shift mode casts against the walkable layer only and snaps to the nearest grid node.
          if(Physics.Raycast(ray, out locHit, 100.0f, LayerMask.GetMask("pf_walkable")))
          {
            Vector3? gridHit = FenreTo.RayCasterGrid.instance.FindNearestNode(locHit.point);
            // With no grid node, the whole Update returns here, so clicks are also skipped for
            // this frame.
            if (gridHit == null || !gridHit.HasValue) return;
            // The marker shows whenever Ctrl is not also held; with Shift and Ctrl together it
            // shows only if the node is more than 1 unit from the hit.
            if(Vector3.Distance((Vector3)gridHit, locHit.point) > 1.0f || (Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))){
              // When first shown the marker jumps straight to the node instead of easing in from a
              // stale position.
              if(!pathMarker.activeInHierarchy){
                pathMarker.SetActive(true);
                pathMarker.transform.position = (Vector3)gridHit;
              }else{
                pathMarker.transform.position = Vector3.Slerp(pathMarker.transform.position, (Vector3)gridHit, 10.0f * Time.deltaTime);
              }
            }else{
              pathMarker.SetActive(false);
            }
          }

        }else{
          CBUI.instance.ChangeCursorTexture(0);
          pathMarker.SetActive(false);
        }

        if(!CBUI.instance.HoveringOverUI()){
          UI_Cursor.instance.SetMouseHoverText("");
        }
      }

      // While hidden, the marker follows the hit point, so the next ease starts near the cursor.
      if(!pathMarker.activeInHierarchy){
        pathMarker.transform.position = hit.point;
      }

      // Input mouse down for right clicking
      if(!disableInput && Input.GetMouseButtonDown(1)){
        // Find any interactables on this ray
        RaycastHit[] hits = Physics.RaycastAll(CBUI.instance.mainCamera.ScreenPointToRay (Input.mousePosition), 100.0f, LayerMask.GetMask("Default","pf_walkable"));

        UI_RightClickMenu.instance.Activate(hits);
      }
      if (!disableInput && Input.GetMouseButtonDown(0)){
        ConstructablesHandler.instance.buildingModeEnabled();

        // Left click re-checks the same conditions as the hover branches so the action matches the
        // text that was shown.
        if(npc != null && !holdingLShift && !holdingLCtrl && (npc.interactable || npc.canFight)){ // Its a talkable npc or we can fight them
          if(UI_Inventory.instance.usingItem){
            player.interact.StartInteractCommand(npc);
          }else{
            if(npc.interactable && !npc.IsInCombat()){
              player.interact.StartInteractCommand(npc);
            }else if (npc.canFight && !npc.disableAttackOption && !npc.noLeftClickAttack){
              // A text line with the NPC type id is recorded before the attack is queued;
              // overrideQueue replaces any queued commands.
              AutoMinerProV4.RecordLine("a Attack " + "id=" + npc.npcTypeId);
              player.commands.AddCommand(new PlayerCommands.Command_Attack{target = npc, overrideQueue = true});
            }
          }
        }else if (networkPlayer != null && !holdingLShift && !holdingLCtrl){
          // No left click action on other players
          return;
        }else if(interactable != null && !interactable.noLeftClickInteract && !holdingLShift && !holdingLCtrl){
          player.interact.StartInteractCommand(interactable);
        }else if(holdingLCtrl && !holdingLShift){
          // Find all closest monsters in 15m radius
          List<Transform> monstersInArea = new List<Transform>();
          // The Ctrl click repeats the hover search on the click frame; with no candidate in range
          // the click does nothing.
          foreach(NPC npcIt in NPCHandler.instance.activeNpcs){
            if(npcIt != null){
              if(Vector3.Distance(npcIt.transform.position, hit.point) < 15.0f && npcIt.canFight && !npcIt.dead && !npcIt.disableAttackOption){
                monstersInArea.Add(npcIt.transform);
              }
            }
          }

          // Find closest one
          if(monstersInArea.Count > 0){
            Transform closestEnemy = Utils.GetClosestTransform(monstersInArea.ToArray(), hit.point);
            AutoMinerProV4.RecordLine("a Attack " + "id=" + closestEnemy.GetComponent<NPC>().npcTypeId);
            player.commands.AddCommand(new PlayerCommands.Command_Attack{target = closestEnemy.GetComponent<NPC>(), overrideQueue = true});
          }

        }
        else{
          if(moveToMarker != null){
            Destroy(moveToMarker);
          }
          RaycastHit moveHit;
          // A walkable-layer point is preferred; if the ray only reaches Default geometry, the
          // main hit point is used as the move target.
          if(Physics.Raycast(ray, out moveHit, 100.0f, LayerMask.GetMask("pf_walkable")))
          {
            player.commands.AddCommand(new PlayerCommands.Command_Move{inputPosition = moveHit.point, overrideQueue = true});
            AutoMinerProV4.RecordLine("a Move " + "pos=" + hit.point.x + "," + hit.point.y + "," + hit.point.z);
            // The flag is raised only around this one PlayEffect call and lowered straight after,
            // so other effects are not affected.
            GFXHandler.instance.dontSyncNetwork = true;
            moveToMarker = GFXHandler.instance.PlayEffect(113, moveHit.point);
            GFXHandler.instance.dontSyncNetwork = false;
          }else{
            player.commands.AddCommand(new PlayerCommands.Command_Move{inputPosition = hit.point, overrideQueue = true});
            AutoMinerProV4.RecordLine("a Move " + "pos=" + hit.point.x + "," + hit.point.y + "," + hit.point.z);
            GFXHandler.instance.dontSyncNetwork = true;
            moveToMarker = GFXHandler.instance.PlayEffect(113, hit.point);
            GFXHandler.instance.dontSyncNetwork = false;
          }
        }
      }
    }
  }

  // Used to deactivate any outlines if they get left behind
  public void DeactivateOutline(){
    // Can be called from outside Update; clearing the reference as well keeps a later frame from
    // unhighlighting an object that is already off.
    if (currentOutline != null){
      currentOutline.SetHighlighted(false);
      currentOutline = null;
    }
  }
}
