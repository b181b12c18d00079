/*
 * Runs a scripted NPC sequence driven by a phase counter. Start spawns NPC 34 at the child
 * "startPos" and polls CheckPhase every second. Whenever the NPC's cycle type is "idle" and the
 * player is within 5 units, ExecutePhase builds a "custom" AI cycle for the current phase and
 * advances the phase when that phase's condition holds. Phases 0 and 3 only advance after Interact
 * has set the "test" variable to 1 and 2 respectively, so player interaction gates them; the other
 * phases advance on proximity alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestQuestScript : MonoBehaviour
{
  public NPC n;
  public Transform startPos;
  public Transform pos1;
  public Transform pos2;

  public int phase;
  float tooFarAwayTimer;
  void Start()
  {
    // Child transforms must be named startPos, pos1 and pos2: the spawn point and the later move
    // targets are read from them.
    startPos = transform.Find("startPos");
    pos1 = transform.Find("pos1");
    pos2 = transform.Find("pos2");
    n = NPCHandler.instance.SpawnNpc(34, startPos.position);
    n.npcTypeId = -1;
    n.returnDistance = 999f;
    n.OnInteract += Interact;
    tooFarAwayTimer = 5f;
    InvokeRepeating("CheckPhase", 1f, 1f);
  }
  void CheckPhase()
  {
    // Without an NPC nothing happens, though the repeating call keeps running.
    if(n == null){return;}
    // Phases and prompts are only built while the NPC's current cycle type reads "idle".
    if(n.currentAICycleType == "idle")
    {
      if(Vector3.Distance(Player.instance.transform.position, n.transform.position) < 5)
      {
        ExecutePhase();
      }
      else
      {
        // Counts down by one per check only while the NPC is idle and the player is far away, and
        // coming close does not reset it. After five such checks (5 down to 0) the NPC says "come
        // closer plz" and the count starts again.
        tooFarAwayTimer -= 1;
        if(tooFarAwayTimer <= 0)
        {
          tooFarAwayTimer = 5f;
          NPCAI.AICycle currentCycle = new NPCAI.AICycle() { cycleName = "custom" };
          currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "come closer plz" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookat", value = Player.instance.transform } } });
          currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.RemoveCycle, cycleType = "custom", time = 0.25f });
          n.AIBehaviour.cycles.Add(currentCycle);
          NPCAI.instance.ChangeCycleType(n, "custom");
        }
      }
    }
  }
  public void Interact(NPC n)
  {
    Debug.Log("interact");
    // In phase 0 the first interaction sets "test" to 1, which the phase 0 branch of ExecutePhase
    // waits for. It also turns interaction off until the phase 2 cycle's "SetNpcInteractable=1"
    // action.
    if(phase == 0)
    {
      n.interactable = false;
      Variables.instance.SetVarInt("test", 1);
    }
    // In phase 3, interaction sets "test" to 2, releasing the phase 3 branch.
    if(phase == 3)
    {
      Variables.instance.SetVarInt("test", 2);
    }
  }
  void Update()
  {
  }
  void ExecutePhase()
  {
    // One cycle is built per call. When no branch adds actions (phase 0 or 3 still waiting, or
    // phase above 5), it holds only the closing RemoveCycle step.
    NPCAI.AICycle currentCycle = new NPCAI.AICycle() { cycleName = "custom" };
    if(phase == 0)
    {
      if(Variables.instance.GetVarIntValue("test") == 1)
      {
        phase+=1;
        currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform });
        currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "oh herro" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookat", value = Player.instance.transform } } });
      }
    }
    else if(phase == 1)
    {
      phase+=1;
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "plz follow me" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookAt", value = Player.instance.transform } } });
      // The NPC leads to pos1, and the next phase only runs once it is idle there with the player
      // within 5 units.
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.MoveToLocation, time = 20f, actionPosition = pos1.position });
    }
    else if(phase == 2)
    {
      phase+=1;
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "yes yes cool" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookat", value = Player.instance.transform } } });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "yes mhm yes okey" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookAt", value = Player.instance.transform } } });
      // Ends by making the NPC interactable again so the player can trigger the phase 3
      // interaction.
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Action, time = 0.5f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "actions", value = "SetNpcInteractable=1" } } });
    }
    else if(phase == 3)
    {
      if(Variables.instance.GetVarIntValue("test") == 2)
      {
        phase+=1;
        currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 3f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "actions", value = "SetNpcInteractable=0" }, new NPCAI.AIAction.Var() { id = "chat", value = "let sgo" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookAt", value = Player.instance.transform } } });
        // Leads on to pos2, as phase 1 did with pos1.
        currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.MoveToLocation, time = 20f, actionPosition = pos2.position });
      }
    }
    else if(phase == 4)
    {
      phase+=1;
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 1.5f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "hmm" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookAt", value = Player.instance.transform } } });
      // Walks a fixed route of three world positions, with a remark before each leg.
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.WalkToLocation, time = 20f, actionPosition = new Vector3(1438.51f,30.05972f,66.57641f) });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 1.5f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "hmmmm" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" } } });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.WalkToLocation, time = 20f, actionPosition = new Vector3(1447.413f,30.10876f,65.51671f) });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 1.5f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "hmm,,,mmmmm" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" } } });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.WalkToLocation, time = 20f, actionPosition = new Vector3(1440.543f,30.09185f,72.42222f) });
    }
    else if(phase == 5)
    {
      phase+=1;
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 2f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "found it" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" } } });
      // The target is one unit in front of the player, taken when the cycle is built, not when the
      // walk starts.
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.WalkToLocation, time = 20f, actionPosition = Player.instance.transform.position+Player.instance.transform.forward });
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.Chat, time = 2f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "chat", value = "here u go" }, new NPCAI.AIAction.Var() { id = "animation", value = "59" }, new NPCAI.AIAction.Var() { id = "lookAt", value = Player.instance.transform } } });
      // Last scripted phase; later calls only add the RemoveCycle step.
      currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.PlayAnimation, time = 2f, vars = new List<NPCAI.AIAction.Var>() { new NPCAI.AIAction.Var() { id = "animation", value = "17" }, new NPCAI.AIAction.Var() { id = "actions", value = "AddItems=131-100-true" } } });
    }
    // Every cycle ends with a RemoveCycle step for "custom", is added to the NPC's cycles, and the
    // NPC is switched to it. CheckPhase builds its "come closer plz" cycle the same way.
    currentCycle.actions.Add(new NPCAI.AIAction() { actionType = NPCAI.AIActionType.RemoveCycle, cycleType = "custom", time = 0.25f });
    n.AIBehaviour.cycles.Add(currentCycle);
    NPCAI.instance.ChangeCycleType(n, "custom");
  }
}
