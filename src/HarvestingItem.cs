using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One possible drop from a harvestable. consumehealth false means a drop that does not use up the
/// node's health.
/// </summary>
public class HarvestingItem
{
    public int itemTypeId;
    public int dropRate;
    internal int minAmount;
    internal int maxAmount;
    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    public bool consumehealth;
}
