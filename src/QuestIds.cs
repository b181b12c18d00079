/// <summary>
/// Named integer constants for quest ids, most names ending in their own value, e.g. LoveHurts16 =
/// 16 and GreywallDungeon = 54; the quest handlers here pass literal numbers or DataLists.Quests
/// values instead.
/// </summary>
public class QuestIds
{
    public const int GatheringPower1 = 1;
    public const int SweetDreams2 = 2;
    public const int Kelanthir3 = 3;
    public const int AdventurousDaughter4 = 4;

    public const int BarnsyWhisky = 10;

    public const int TroubleFocusing = 13;

    public const int LoveHurts16 = 16;
    

    public const int LandslideQuest = 40;
    public const int DeerQuest46 = 46;
    public const int HaywindHuntOff48 = 48;
    public const int HaywindDebtQuest50 = 50;
    public const int CaretakersDemise52 = 52;

    public const int GreywallDungeon = 54;

    public const int ConcerningLordsAndLadies56 = 56;

    public const int RudeAwakening73 = 73;

    public const int SmithsQuest100 = 100;
}
