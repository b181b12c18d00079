/// <summary>
/// Defines guild rank constants and permission checks, where a lower number means more authority,
/// from Leader at 1 down to Recruit at 6. Most checks accept ranks from 1 up to a threshold, so
/// zero or negative ranks get none of those permissions, while getRankName returns "Recruit" for
/// any value it does not match.
/// </summary>
class MemberRank
{
    public const int Leader = 1;
    public const int Commander = 2;
    public const int Official = 3;
    public const int Veteran = 4;
    public const int Member = 5;
    public const int Recruit = 6;

    public static string getRankName(int rank)
    {
        if (rank == Leader)
            return "Leader";

        if (rank == Commander)
            return "Commander";

        if (rank == Official) 
            return "Official";

        if (rank == Veteran) 
            return "Veteran";

        if (rank == Member)
            return "Member";

        return "Recruit";
    }

    public static bool canAttackCollector(int rank)
    {
        // Every rank except Recruit passes: 5 passes, while 6 and 0 fail.
        return rank <= Member && rank > 0;
    }

    public static bool canPlaceCollectors(int rank)
    {
        return rank <= Veteran && rank > 0;
    }

    public static bool canCollectCollectors(int rank)
    {
        return rank <= Veteran && rank > 0;
    }

    public static bool canInvitePeople(int rank)
    {
        return rank <= Official && rank > 0;
    }

    public static bool canKickPeople(int rank)
    {
        return rank <= Commander && rank > 0;
    }

    public static bool canManageGuildHouses(int rank)
    {
        return rank <= Commander && rank > 0;
    }

    public static bool canTransferOwnership(int rank)
    {
        // Only the Leader may transfer ownership.
        return rank == Leader;
    }

    public static bool canReceiveGuildTransfer(int rank)
    {
        // Only Commander and Official can receive a transfer, so a Leader (1) fails this check.
        return rank == Commander || rank == Official;
    }

    public static bool canAdjustTaxCollector(int rank)
    {
        // Mirrors canPlaceCollectors, so Veteran and every higher rank may adjust tax collectors.
        return canPlaceCollectors(rank);
    }

    public static bool canReceiveGuildOwnership(int rank)
    {
        // This is stricter than canReceiveGuildTransfer, because an Official fails here.
        return rank == Commander;
    }

    public class GuildHouse
    {
    }
}
