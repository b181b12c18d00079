/*
 * Sends gameplay statistics to NetworkRequester as dash-separated strings: one for each quest
 * update event, per-skill XP rates every 10 seconds after a 2-second delay, and the gold total
 * once, 5 seconds after Start.
 */
using Assets.Scripts;
using UnityEngine;

namespace Assets.Scripts
{
    public class AnalyticsHandler : MonoBehaviour
    {
        public static AnalyticsHandler instance;
        void Awake()
        {
            instance = this;
        }

        public void Start()
        {
            QuestHandler.OnQuestUpdate += QuestUpdate;
            // Invoke and InvokeRepeating find their methods by name string, so renaming UpdateXPH
            // or UpdateGold stops these calls without a compile error.
            InvokeRepeating("UpdateXPH", 2, 10);
            Invoke("UpdateGold", 5);
        }

        private void UpdateGold()
        {
            // Inventory and bank coins are summed: 120 carried and 30 banked sends
            // "totalgold-150-" followed by play time and total level.
            int gold = UI_Inventory.instance.CountItem(DataLists.Items.Coins) + UI_Bank.instance.CountItem(DataLists.Items.Coins);
            NetworkRequester.instance.SendAnalytics("totalgold-" + gold + "-" + GameHandler.instance.playTime + "-" + Player.instance.GetTotalLevel());
        }

        private void UpdateXPH()
        {
            foreach(UI_DebugTab.Counter c in UI_DebugTab.instance.xpCounters)
            {
                UnitSkills.Skill s = Player.instance.levels.GetSkill(c.skillType);
                // Counters whose timeSinceUpdate has reached 300 are skipped.
                if (c.timeSinceUpdate < 300)
                {
                    NetworkRequester.instance.SendAnalytics("xph-" + s.skillType + "-" + SkillsHandler.GetLevelFromXp(s.xp) + "-" + UI_DebugTab.instance.GetXpPerHour(s.skillType));
                }
            }
        }

        public void QuestUpdate( QuestHandler.Quest q)
        {
            NetworkRequester.instance.SendAnalytics("questupdate-"+q.questId + "-" + q.currentPhase + "-" + GameHandler.instance.playTime);
        }
    }
}
