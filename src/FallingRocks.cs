/*
 * A delayed rock impact. Each time the object is enabled, it waits 3 seconds, shakes the camera if
 * the player is within 3 units, and calls DamageHandler.AoeDamage for 7 true damage with a
 * knockback effect in a 1.5 radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallingRocks : MonoBehaviour
{
    public float timer;

    void OnEnable()
    {
        timer = 3f;
    }

    void Start()
    {
        
    }

    void Update()
    {
        if(timer > 0f)
        {
            // The impact runs only on the frame the timer crosses zero. The timer then stays at or
            // below zero, so the rocks hit once per enable.
            timer -= 1f * Time.deltaTime;

            if(timer <= 0f)
            {
                if(Vector3.Distance(Player.instance.transform.position, this.transform.position) < 3f)
                {
                    CBCameraController.instance.ShakeCamera(3f, 10f);
                }
                else if(Vector3.Distance(Player.instance.transform.position, this.transform.position) < 3f)
                {
                    CBCameraController.instance.ShakeCamera();
                }

                DamageHandler.instance.AoeDamage(new DamageHandler.Damage { damage = 7, damageType = DamageHandler.DamageType.trueDamage, damageEffects = new List<DamageHandler.DamageEffect> { new DamageHandler.DamageEffect { effectType = DamageHandler.DamageEffectType.knockback, amount = 1f, time = 2f, damageDealerPosition = this.transform.position } } }, this.transform.position, 1.5f);
            }
        }
    }
}
