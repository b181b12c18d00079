/*
 * Keeps a dungeon boss door closed while NPCHandler still finds an NPC of any listed type id, and
 * opens it otherwise.
 */
using Scripts;
using System.Collections.Generic;

namespace Assets._GameAssets.Scripts
{
    public class DungeonDoor_Npcs : DungeonDoor
    {
        public List<int> npcs = new List<int>();

        public override void Check()
        {
            // An empty list opens the door straight away.
            foreach(int npc in npcs)
            {
                NPC n = NPCHandler.instance.GetNpcByTypeId(npc);
                if(n != null)
                {
                    CloseBossDoor();
                    return;
                }
            }
            OpenBossDoor();
        }
    }
}
