/*
 * Damages nearby NPCs every frequency seconds, the first time after the initial timer, and
 * destroys its object after deathTimer seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowStormAbility : MonoBehaviour
{
    public float timer = 2;
    public float frequency = 2;

    public float deathTimer = 60;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        deathTimer -= Time.deltaTime;

        if (timer <= 0)
        {
            Hit();
            // Reset to frequency rather than added to, so a slow frame gives one hit, not several.
            timer = frequency;
        }

        if(deathTimer <= 0)
        {
            Destroy(gameObject);
        }
    }
    void Hit()
    {

        foreach(NPC npc in NPCHandler.instance.GetNearbyNpcs(transform.position, 15))
        {
            // NPCs with tag 21 are skipped; the others take the player's default magic damage with
            // a buff effect of id 42, amount 2, time 5.
            if (!npc.unitTags.Contains(21))
            {
                DamageHandler.Damage d = Player.instance.attacks.DefaultMagicDamage();
                d.damageEffects = new List<DamageHandler.DamageEffect>() { new DamageHandler.DamageEffect() { effectType = DamageHandler.DamageEffectType.buff, id = 42, amount = 2, time = 5 } };
                npc.TakeDamage(d);
            }
        }
    }
}
