/*
 * Keeps a list of string states keyed by world position, reached through a static instance set in
 * Awake. GetState and SetState find entries by position equality, and SetNearestPositionState
 * changes the entry closest to the player.
 */
using static DBObjects;
using System.Collections.Generic;
using UnityEngine;

public class PositionStatesHandler : MonoBehaviour
{
    public static PositionStatesHandler instance;

    public List<SavedPositionState> savedPositionStates = new List<SavedPositionState>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Unity's Vector3 == allows a tiny tolerance, so nearly identical positions match. Positions
    /// not in the list read as "0".
    /// </summary>
    public string GetState(Vector3 pos)
    {
        foreach (var item in savedPositionStates)
        {
            if (item.pos == pos)
            {
                return item.state;
            }
        }
        return "0";
    }

    /// <summary>
    /// Updates the first matching entry or appends a new one, so a position set only through here
    /// holds a single state.
    /// </summary>
    public void SetState(Vector3 pos, string state)
    {
        bool foundExisting = false;
        foreach (var item in savedPositionStates)
        {
            if (item.pos == pos)
            {
                item.state = state;
                foundExisting = true;
                break;
            }
        }
        if (!foundExisting)
        {
            
            savedPositionStates.Add(new DBObjects.SavedPositionState
            {
                pos = pos,
                state = state,
            });
        }
    }

    /// <summary>
    /// Only existing entries can change. With an empty list nothing is set, though the notification
    /// still shows.
    /// </summary>
    internal void SetNearestPositionState(string v)
    {
        UI_Notifications.instance.ShowNotification("Set nearest to " + v);
        SavedPositionState nearest = null;
        foreach (var item in savedPositionStates)
        {
            if (nearest == null || Vector3.Distance(item.pos, Utils.PlayerPosition()) < Vector3.Distance(nearest.pos, Utils.PlayerPosition()))
            {
                nearest = item;
            }
        }
        if (nearest != null)
        {
            nearest.state = v;
        }
    }
}
