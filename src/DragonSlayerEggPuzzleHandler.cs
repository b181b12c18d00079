/*
 * Runs a slot-and-egg puzzle as a state machine that the slots drive by calling NotifyEggPlaced
 * and NotifyEggRemoved. Once exactly two eggs sit on the board, one is set burning. Removing that
 * egg highlights the lowest-index empty slot not yet activated, and placing an egg there activates
 * it and sets the other egg burning, so the cycle repeats. Any placement or removal that breaks
 * this order calls ResetPuzzle, which clears progress and rebuilds occupiedSlotIds from each
 * slot's hasEgg flag. The puzzle completes when the number of activated slots reaches the slot
 * count, and after that notifications are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DragonSlayerEggPuzzleHandler : MonoBehaviour
{
    public static DragonSlayerEggPuzzleHandler Instance { get; private set; }

    /// <summary>
    /// A round starts in WaitingForTwoEggs, then the burning-removal and highlighted-placement
    /// states alternate until Completed; a reset returns to the first state.
    /// </summary>
    private enum PuzzleState
    {
        WaitingForTwoEggs,
        WaitingForBurningEggRemoval,
        WaitingForHighlightedSlotPlacement,
        Completed
    }

    [Header("Puzzle Setup")]
    [SerializeField] private List<Interactable_DragonSlayerEggPuzzleSlot> slots = new List<Interactable_DragonSlayerEggPuzzleSlot>();
    /// <summary>
    /// When true, Awake gives each slot its index in slots as its id, and lookups such as
    /// slots[slotId] rely on the id and the index matching.
    /// </summary>
    [SerializeField] private bool autoAssignSlotIds = true;

    [Header("Rules")]
    [SerializeField] private bool burnNewestPlacedEgg = false;
    [SerializeField] private bool logDebugMessages = false;

    [Header("Events")]
    [SerializeField] private UnityEvent onPuzzleCompleted;

    /// <summary>
    /// Kept in step with the slots' hasEgg flags: appended or removed on notifications, and rebuilt
    /// in ascending index order on reset.
    /// </summary>
    public List<int> occupiedSlotIds = new List<int>();
    public List<int> activatedSlotIds = new List<int>();

    /// <summary>
    /// -1 means no slot is burning or highlighted.
    /// </summary>
    public int burningSlotId = -1;
    public int highlightedSlotId = -1;

    private PuzzleState state = PuzzleState.WaitingForTwoEggs;

    public bool IsPuzzleComplete => state == PuzzleState.Completed;

    private void Awake()
    {
        // A second handler destroys its own GameObject, so Instance keeps pointing at the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (autoAssignSlotIds)
        {
            AssignSlotIds();
        }

        // Clears leftover fire and highlight visuals; then, if the scene starts with exactly two
        // eggs, a round begins right away.
        RefreshVisuals();
        RebuildOccupiedFromSlots();
        TryStartRoundFromCurrentBoard();
    }

    public void NotifyEggPlaced(Interactable_DragonSlayerEggPuzzleSlot slot)
    {
        if (slot == null)
            return;

        if (state == PuzzleState.Completed)
            return;

        // The slot's id is used directly as an index into slots, so it must match that slot's
        // position there.
        int slotId = slot.slotid;

        if (!IsValidSlotId(slotId))
            return;

        slots[slotId].hasEgg = true;
        occupiedSlotIds.Add(slotId);

        DebugLog("Egg placed on slot " + slotId + ". State: " + state);

        switch (state)
        {
            case PuzzleState.WaitingForTwoEggs:
                HandlePlacementWhileWaitingForTwoEggs(slotId);
                break;

            case PuzzleState.WaitingForHighlightedSlotPlacement:
                HandlePlacementOnHighlightedPhase(slotId);
                break;

            // Passing the new slot as the preferred newest egg only matters if exactly two eggs
            // remain on the board after the rebuild.
            case PuzzleState.WaitingForBurningEggRemoval:
                DebugLog("Egg placed while waiting for burning egg removal. Resetting.");
                ResetPuzzle(tryRestartFromCurrentBoard: true, preferredNewestSlotId: slotId);
                break;
        }
    }

    public void NotifyEggRemoved(Interactable_DragonSlayerEggPuzzleSlot slot)
    {
        if (slot == null)
            return;

        if (state == PuzzleState.Completed)
            return;

        int slotId = slot.slotid;

        if (!IsValidSlotId(slotId))
            return;

        slots[slotId].hasEgg = false;
        occupiedSlotIds.Remove(slotId);

        DebugLog("Egg removed from slot " + slotId + ". State: " + state);

        switch (state)
        {
            case PuzzleState.WaitingForBurningEggRemoval:
                HandleRemovalDuringBurningPhase(slotId);
                break;

            case PuzzleState.WaitingForHighlightedSlotPlacement:
                DebugLog("Egg removed while waiting for highlighted slot placement. Resetting.");
                ResetPuzzle();
                break;

            // Removals while waiting only update the bookkeeping; a new round can start only on a
            // later placement.
            case PuzzleState.WaitingForTwoEggs:
                break;
        }
    }

    /// <summary>
    /// Clears all progress and visuals, including activated flags, and rebuilds occupiedSlotIds
    /// from the board. With tryRestartFromCurrentBoard, a board that already holds exactly two eggs
    /// starts a new burning round at once.
    /// </summary>
    public void ResetPuzzle(bool tryRestartFromCurrentBoard = true, int preferredNewestSlotId = -1)
    {
        state = PuzzleState.WaitingForTwoEggs;
        AudioHandler.instance.Play2DSound(1131);
        activatedSlotIds.Clear();
        burningSlotId = -1;
        highlightedSlotId = -1;

        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] == null)
                continue;

            slots[i].SetOnFire(false);
            slots[i].SetHighlighted(false);
            slots[i].SetActivated(false);
        }

        RebuildOccupiedFromSlots();

        if (tryRestartFromCurrentBoard)
        {
            TryStartRoundFromCurrentBoard(preferredNewestSlotId);
        }
    }

    private void HandlePlacementWhileWaitingForTwoEggs(int newestPlacedSlotId)
    {
        // Example: with slots 2 and 5 filled there are exactly two eggs, so one of them starts
        // burning; a third egg triggers a reset instead.
        if (occupiedSlotIds.Count < 2)
            return;

        if (occupiedSlotIds.Count > 2)
        {
            DebugLog("More than two eggs detected. Resetting.");
            ResetPuzzle(tryRestartFromCurrentBoard: true, preferredNewestSlotId: newestPlacedSlotId);
            return;
        }

        StartBurningFromCurrentPair(newestPlacedSlotId);
    }

    private void HandlePlacementOnHighlightedPhase(int placedSlotId)
    {
        if (placedSlotId != highlightedSlotId)
        {
            DebugLog("Wrong slot placed. Expected " + highlightedSlotId + ", got " + placedSlotId + ". Resetting.");
            ResetPuzzle(tryRestartFromCurrentBoard: true, preferredNewestSlotId: placedSlotId);
            return;
        }

        // Trace with four slots and burnNewestPlacedEgg false: eggs on 0 and 1 set 0 burning.
        // Removing 0 highlights 0 again, and placing there activates 0 and burns 1. Removing 1
        // highlights 1. Slots 2 and 3 are then highlighted and activated in turn until the count
        // reaches 4.
        ActivateSlot(placedSlotId);
        ClearHighlightedSlot();

        if (activatedSlotIds.Count >= slots.Count)
        {
            CompletePuzzle();
            return;
        }

        // With two eggs on the board there is only one other occupied slot, so the random pick has
        // a single candidate.
        int nextBurningSlotId = GetOtherOccupiedSlotId(placedSlotId);

        if (nextBurningSlotId == -1)
        {
            DebugLog("Could not find the other occupied egg after correct placement. Resetting.");
            ResetPuzzle(tryRestartFromCurrentBoard: true, preferredNewestSlotId: placedSlotId);
            return;
        }

        SetBurningSlot(nextBurningSlotId);
        state = PuzzleState.WaitingForBurningEggRemoval;
    }

    private void HandleRemovalDuringBurningPhase(int removedSlotId)
    {
        if (removedSlotId != burningSlotId)
        {
            DebugLog("Wrong egg removed. Burning slot was " + burningSlotId + ", removed " + removedSlotId + ". Resetting.");
            ResetPuzzle(tryRestartFromCurrentBoard: true);
            return;
        }

        ClearBurningSlot();

        // Removing the burning egg already cleared its hasEgg, so the search can pick that same
        // slot if it is not yet activated.
        int nextSlotId = GetNextUnactivatedEmptySlotId();

        // No candidate means every slot either holds an egg or is activated. Only a full activated
        // count completes the puzzle; any other outcome resets it.
        if (nextSlotId == -1)
        {
            if (activatedSlotIds.Count >= slots.Count)
            {
                CompletePuzzle();
            }
            else
            {
                DebugLog("No valid next slot to highlight. Resetting.");
                ResetPuzzle(tryRestartFromCurrentBoard: true);
            }
            return;
        }

        SetHighlightedSlot(nextSlotId);
        state = PuzzleState.WaitingForHighlightedSlotPlacement;
    }

    private void StartBurningFromCurrentPair(int newestPlacedSlotId)
    {
        // Recounted from the hasEgg flags rather than from occupiedSlotIds; a round needs exactly
        // two eggs.
        List<int> currentOccupied = GetOccupiedSlotIdsInListOrder();

        if (currentOccupied.Count != 2)
            return;

        int burnSlotId;

        if (burnNewestPlacedEgg)
        {
            burnSlotId = newestPlacedSlotId;
        }
        else
        {
            burnSlotId = GetOtherOccupiedSlotId(newestPlacedSlotId);
            // Falls back to burning the newest egg when no other occupied slot is listed.
            if (burnSlotId == -1)
            {
                burnSlotId = newestPlacedSlotId;
            }
        }

        SetBurningSlot(burnSlotId);
        state = PuzzleState.WaitingForBurningEggRemoval;
    }

    private void TryStartRoundFromCurrentBoard(int preferredNewestSlotId = -1)
    {
        RebuildOccupiedFromSlots();

        if (occupiedSlotIds.Count != 2)
        {
            state = PuzzleState.WaitingForTwoEggs;
            return;
        }

        // The preferred id is kept only if that slot is occupied; otherwise the highest-index
        // occupied slot stands in as newest. Example: eggs on 1 and 4 with no preference treat 4
        // as newest, so with burnNewestPlacedEgg false, slot 1 burns.
        int newestPlacedSlotId = preferredNewestSlotId;

        if (!occupiedSlotIds.Contains(newestPlacedSlotId))
        {
            var currentList = GetOccupiedSlotIdsInListOrder();
            newestPlacedSlotId = currentList.Count > 0 ? currentList[currentList.Count - 1] : -1;
        }

        if (newestPlacedSlotId == -1)
        {
            state = PuzzleState.WaitingForTwoEggs;
            return;
        }

        StartBurningFromCurrentPair(newestPlacedSlotId);
    }

    private void ActivateSlot(int slotId)
    {
        if (!IsValidSlotId(slotId))
            return;

        activatedSlotIds.Add(slotId);
        slots[slotId].SetActivated(true);

        DebugLog("Activated slot " + slotId + ". Progress: " + activatedSlotIds.Count + "/" + slots.Count);
    }

    /// <summary>
    /// Returns the lowest index whose slot is neither activated nor holding an egg, or -1 when none
    /// qualifies.
    /// </summary>
    private int GetNextUnactivatedEmptySlotId()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] == null)
                continue;

            if (slots[i].isActivated)
                continue;

            if (slots[i].hasEgg)
                continue;

            return i;
        }

        return -1;
    }

    private int GetOtherOccupiedSlotId(int slotId)
    {
        // Excludes every entry equal to slotId, then picks uniformly; the integer Random.Range
        // excludes its upper bound, so the index stays inside the list.
        List<int> currentOccupied = new List<int>();
        foreach (int occupiedSlotId in occupiedSlotIds)
        {
            if (occupiedSlotId != slotId)
            {
                currentOccupied.Add(occupiedSlotId);
            }
        }

        if (currentOccupied.Count == 0)
            return -1;

        int index = Random.Range(0, currentOccupied.Count);
        return currentOccupied[index];
    }

    private List<int> GetOccupiedSlotIdsInListOrder()
    {
        List<int> result = new List<int>();

        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] == null)
                continue;

            if (slots[i].hasEgg)
            {
                result.Add(i);
            }
        }

        return result;
    }

    private void SetBurningSlot(int slotId)
    {
        // Clearing first keeps at most one slot on fire; an invalid id is still stored but shows
        // no fire.
        ClearBurningSlot();

        burningSlotId = slotId;

        if (IsValidSlotId(burningSlotId))
        {
            slots[burningSlotId].SetOnFire(true);
        }
    }

    private void ClearBurningSlot()
    {
        if (IsValidSlotId(burningSlotId))
        {
            slots[burningSlotId].SetOnFire(false);
        }

        burningSlotId = -1;
    }

    private void SetHighlightedSlot(int slotId)
    {
        // Same pattern as SetBurningSlot, so at most one slot is highlighted.
        ClearHighlightedSlot();

        highlightedSlotId = slotId;

        if (IsValidSlotId(highlightedSlotId))
        {
            slots[highlightedSlotId].SetHighlighted(true);
        }
    }

    private void ClearHighlightedSlot()
    {
        if (IsValidSlotId(highlightedSlotId))
        {
            slots[highlightedSlotId].SetHighlighted(false);
        }

        highlightedSlotId = -1;
    }

    private void RefreshVisuals()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] == null)
                continue;

            slots[i].SetHighlighted(false);
            slots[i].SetOnFire(false);
            // Fire and highlight are always cleared, while each slot's own activated flag is
            // reapplied so its visual matches that state.
            slots[i].SetActivated(slots[i].isActivated);
        }
    }

    private void RebuildOccupiedFromSlots()
    {
        // Cleared and refilled so the list matches the hasEgg flags exactly, in ascending index
        // order without duplicates.
        occupiedSlotIds.Clear();

        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] == null)
                continue;

            if (slots[i].hasEgg)
            {
                occupiedSlotIds.Add(i);
            }
        }
    }

    private void AssignSlotIds()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] != null)
            {
                slots[i].SetId(i);
            }
        }
    }

    private bool IsValidSlotId(int slotId)
    {
        // Null entries in slots count as invalid, so ids pointing at them are ignored wherever
        // this check is used.
        return slotId >= 0 && slotId < slots.Count && slots[slotId] != null;
    }

    private void CompletePuzzle()
    {
        // State is set first, so any notification raised during the callbacks below returns early.
        state = PuzzleState.Completed;
        ClearBurningSlot();
        ClearHighlightedSlot();

        DebugLog("Puzzle completed.");
        onPuzzleCompleted?.Invoke();

        // The cinematic and sound play only when quest 121 reports phase 4; the completion event
        // fires regardless.
        if (QuestHandler.instance.getQuestPhase(121) == 4)
        {
            CinematicMaster3000.instance.StartCinematic(309);
            AudioHandler.instance.Play2DSound(1132);
        }
    }

    private void DebugLog(string message)
    {
        // Messages are dropped unless logDebugMessages is set in the inspector.
        if (!logDebugMessages)
            return;

        Debug.Log("[DragonSlayerEggPuzzleHandler] " + message, this);
    }
}
