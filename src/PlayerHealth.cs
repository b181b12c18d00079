/*
 * Counts down a respawn timer each frame and revives the player through PlayerRespawn when it runs
 * out. PlayerRespawn clears death buffs and either teleports the player to the respawn point or
 * only fades the screen in. It then restores health and mana, removes all loot, autosaves and
 * fires the respawn event.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public Player player;
    public float respawnTimer;

    void Start()
    {
        player = GetComponent<Player>();

    }

    private void Update()
    {
        // PlayerRespawn runs once, on the frame the timer reaches zero or below.
        if(respawnTimer > 0) {
            respawnTimer -= 1 * Time.deltaTime;
            if(respawnTimer <= 0) {
                PlayerRespawn();
            }
        }

        if (!lateStart) {
            lateStart = true;
            Setup();
        }
    }

    private bool lateStart;

    public void PlayerRespawn() {
        //remove combat and die buffs
        player.buffs.RemoveBuffsOnDeath();
        player.buffs.AddBuff(57, 20); //respawn 20% regen buff
        
        if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 1) && !Player.instance.buffs.HasBuff(75)) {
            Player.instance.buffs.AddBuff(75);
        }

        // Two cases skip the respawn point: quest 125 at phase 6 or more inside map scenes x
        // 26–27, y 3–4, and a position within 30 units of a fixed world point. Both only fade back
        // in, and the quest case later starts a cinematic.
        bool setRespawnTimer = true;
        var map = MapsHandler.instance.GetMap();

        if (QuestHandler.instance.getQuestPhase(125) >= 6 && map.sceneId.x >= 26 && map.sceneId.x <= 27 && map.sceneId.y >= 3 && map.sceneId.y <= 4) {
            setRespawnTimer = false;
        }

        if (Utils.DistanceToPlayer(new Vector3(700, 30, 270)) < 30) {
            setRespawnTimer = false;
        }

        if (setRespawnTimer) {
            RespawnPointHandler.instance.showDeathLocationTimer = 60 * 60; //show death location for an hour
            // The death icon is placed 1.5 units above where the player died.
            RespawnPointHandler.instance.showDeathLocationPosition = transform.position + new Vector3(0, 1.5f, 0);
            RespawnPointHandler.instance.CreateDeathLocationIcon();

            player.Teleport(RespawnPointHandler.instance.GetRespawnPoint().pos);
            UI_DeathInfo.instance.Activate();
        }
        else {
            UI_FadeToBlack.instance.FadeOutOfBlack();
        }

        LootHandler.instance.RemoveAllLoot();

        player.dead = false;
        player.animations.PlayAnimation(46, 0.5f, true);
        // Heals by the full health stat, while mana is set directly to the mana stat.
        player.AddHealth(player.stats.GetStatValue(StatsHandler.StatType.health));

        player.currentMana = player.stats.GetStatValue(StatsHandler.StatType.mana);
        UI_Healthbars.instance.UpdateUnitHealth(player);
        UI_HUD.instance.UpdateHealth();
        AudioHandler.instance.Play2DSound(29);
        SaveHandler.instance.AutoSave(true);
        Events.instance.Trigger(Events.ActionType.PlayerRespawn);

        if (QuestHandler.instance.getQuestPhase(125) >= 6 && map.sceneId.x >= 26 && map.sceneId.x <= 27 && map.sceneId.y >= 3 && map.sceneId.y <= 4) {
            CinematicMaster3000.instance.StartCinematic(319);
        }
    }

    private void Setup() {
        
    }
}
