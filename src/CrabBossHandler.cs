/*
 * Runs the crab boss's timed ground explosions. Update counts explosionTimer down and calls
 * CreateExplosion, then waits a random 1 to 4 before the next one. CreateExplosion places a marker
 * near NPC type 908, or on the player when Utils.Random() exceeds 50 and the player has neither a
 * torch nor buff 37. The position is snapped to the nearest grid node. Each Explosion then ticks
 * in Update: below 2 it adds one ground damage zone that ignores NPC 908, and at 0 it plays its
 * ending sound and effect and turns inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrabBossHandler : MonoBehaviour
{
    public List<Explosion> explosions = new List<Explosion>();
    public float explosionTimer;

    void Start()
    {
    }

    public void CreateExplosion() 
    {
        NPC npc = NPCHandler.instance.GetNpcByTypeId(908);
        // With no NPC of type 908, nothing is created, but Update still resets the timer.
        if (npc != null) 
        {
            Vector3 pos = Utils.RandomPosition(npc.transform.position, 10);
            if (Utils.Random() > 50 && !Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.torch) && !Player.instance.buffs.HasBuff(37))
            {
                pos = Utils.PlayerPosition();
            }
            pos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(pos);
            AudioHandler.instance.PlaySound(906, pos);
            GFXHandler.instance.PlayEffect(166, pos);
            // Explosions stay in the list after they end, and Update skips the inactive ones.
            explosions.Add(new Explosion() { timer = 4, active = true, pos = pos});
            // When Utils.Random() exceeds 90, NPC 459 also spawns on the path map within 10 of the
            // player.
            if (Utils.Random() > 90)
            {
                NPCHandler.instance.SpawnNpc(459, Utils.RandomPositionOnPathMap(Utils.PlayerPosition(), 10));
            }
        }
    }

    void Update()
    {
        explosionTimer -= Time.deltaTime;
        if (explosionTimer <= 0) 
        {
            CreateExplosion();
            explosionTimer = Utils.Random(1, 4);
        }

        foreach (Explosion explosion in explosions)
        {
            if (explosion.active)
            {
                explosion.timer -= Time.deltaTime;
                // addedDamage limits each explosion to one AddGroundDamage call: starting from 4,
                // the damage lands about 2 seconds after creation and about 2 seconds before the
                // ending effect.
                if (explosion.timer < 2 && !explosion.addedDamage)
                {
                    explosion.addedDamage = true;
                    DamageHandler.Damage damage = new DamageHandler.Damage()
                    {
                        damage = Utils.Random(20, 40),
                        damageType = DamageHandler.DamageType.trueDamage,
                        damageFlags = new DamageHandler.DamageFlags() { npcsToIgnoreInAoe = new List<int>() { 908 }}
                    };
                    DamageHandler.instance.AddGroundDamage(0, damage, 2.5f, explosion.pos, 0.01f, 0, 0);
                }
                if (explosion.timer <= 0) 
                {
                    explosion.active = false;
                    AudioHandler.instance.PlaySound(907, explosion.pos);
                    GFXHandler.instance.PlayEffect(167, explosion.pos);
                }
            }
        }
    }

    public class Explosion 
    {
        public bool active;
        public float timer;
        public Vector3 pos;
        internal bool addedDamage;
    }
}
