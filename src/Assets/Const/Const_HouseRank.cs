/*
 * Turns a guild rank into one of three house ranks and says, for each house action, whether a
 * house rank may do it. Callers convert with getFromGuildRank first and then pass the result to
 * the can* checks, which compare only against Chief (1) and Manager (2). HouseActions lists action
 * codes as plain constants and is not used by the checks.
 */
namespace Assets.Const
{
    class HouseRank
    {
        public const int Chief = 1;
        public const int Manager = 2;
        public const int Member = 3;

        /// <summary>
        /// Guild rank 1 gives Chief, 2 and 3 give Manager, and 4 or any other value, including 0 or
        /// negatives, gives Member.
        /// </summary>
        public static int getFromGuildRank(int rank)
        {
            if (rank == 1) //govs
                return Chief;
            else if (rank == 2) //advisor
                return Manager;
            else if (rank==3) //officer 3
                return Manager;
            else if (rank == 4) //officer 2
                return Member;
            return Member;
        }


        public static bool canChangeHouseName(int rank)
        {
            return rank == Chief;
        }
        public static bool canSellHouse(int rank)
        {
            return rank == Chief;
        }

        public static bool canDemolishHouse(int rank)
        {
            return rank == Chief;
        }

        /// <summary>
        /// Only Chief and Manager pass this and the other two-rank checks; Member (3) or any
        /// unknown value fails them.
        /// </summary>
        public static bool canKickVisitors(int rank)
        {
            return rank == Chief || rank == Manager;
        }

        public static bool canManageWhiteBlackLists(int rank)
        {
            return rank == Chief || rank == Manager;
        }
        public static bool canRemoveFurniture(int rank)
        {
            return rank == Chief || rank == Manager;
        }

        public static bool canPlaceFurniture(int rank)
        {
            return rank == Chief || rank == Manager;
        }
        public static bool canDropItems(int rank)
        {
            return rank == Chief || rank == Manager;
        }
        public static bool canPickItems(int rank)
        {
            return rank == Chief || rank == Manager;
        }
        public static bool canLockUnlockDoor(int rank)
        {
            return rank == Chief || rank == Manager;
        }
        public static bool canTransferHouseToGuild(int rank)
        {
            return rank == Chief;
        }
    }

    class HouseActions
    {
        public const int DropItem = 1;
        public const int PickItem = 2;
        public const int PickFurniture = 3;
        public const int PlaceFurniture = 4;
        public const int KickPeople = 5;

        public const int AddToWhitelist = 6;
        public const int AddToBlackList = 7;
    }
}
