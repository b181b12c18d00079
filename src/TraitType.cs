/// <summary>
/// Named trait ids. BATTERYLOW is the Memory Loss trait, which also keeps the quest journal shut.
/// </summary>
public static class TraitType
{
    public const int BATTERYLOW = Traits.MemoryLoss10;
}
