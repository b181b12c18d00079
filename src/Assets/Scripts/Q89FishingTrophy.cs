using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class Q89FishingTrophy : MonoBehaviour
    {
		public static Q89FishingTrophy instance;

        public NPC spawnedNpc;

        //Timers
        public float npcSpawnTimer;
        public bool active;
        public int activeTimer;

		private void Awake()
		{
			instance = this;
		}

		public void ManualStart()
        {
            npcSpawnTimer = Utils.Random(300, 900);
            // The spawn countdown only runs while active is true, and CheckActive is what sets it.
            InvokeRepeating("CheckActive", 3, 3);
            Player.instance.playerLevels.OnGainXp += new PlayerLevels.Deleg(this.PlayerLevels_OnGainXp);
        }

        private void PlayerLevels_OnGainXp(SkillsHandler.SkillType skillType, int amount)
        {
            if(QuestHandler.instance.getQuestPhase(93) == 999)
            {
                if(skillType == SkillsHandler.SkillType.fishing)
                {
                    //You gain experience during the quest which makes it active
                    activeTimer = 2 * 60;
                }
            }
        }

		/// <summary>
		/// Runs every 3 seconds; activeTimer counts down 3 per call, so the 120 set on fishing xp
		/// keeps the quest active for about 40 calls. Once activeTimer is at or below zero, active
		/// is set to false.
		/// </summary>
		void CheckActive()
        {
            activeTimer -= 3;
            if(activeTimer > 0)
            {
                if (spawnedNpc != null)
                {
                    active = false;
                }
                else
                {
                    active = true;
                }
            }
            else
            {
                active = false;
            }
        }

        void Update()
        {
            if (active)
            {
                npcSpawnTimer -= Time.deltaTime;
                if (npcSpawnTimer <= 0)
                {
                    // While a spawned trophy NPC is still alive, CheckActive sets active to false,
                    // so only one can be pending at a time. The next spawn comes 300 to 900
                    // seconds of active time later.
                    spawnedNpc = NPCHandler.instance.SpawnNpc(900, Utils.PlayerPosition());
                    spawnedNpc.gameObject.AddComponent<FishingTrophyNpc>().removeNpcTimer = 60;
                    npcSpawnTimer = Utils.Random(300, 900);
                    // Called at once so that active turns false right after the spawn, not up to 3
                    // seconds later.
                    CheckActive();
                }
            }
        }
    }
}
