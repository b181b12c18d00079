/*
 * Runs a pillar that can be pushed once: the interaction plays the fall animation and disables its
 * collider and interactable. About 0.9 seconds later, Update plays the particle effect and deals
 * true damage to every unit within 3 of the HitPos child, equal to half of that unit's health
 * stat.
 */
using System;
using FenreTo;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class CollapsingPillar : MonoBehaviour
{
    public bool pushed = false;
    public Transform hitPos;
    public float hitTimer = 0;

    void Start()
    {
        GetComponent<Interactable>().OnInteract += Interact;
        GetComponent<EasyAnimator>().PlayAnimation(631);
        hitPos = transform.Find("HitPos");
    }

    void Interact(Interactable i)
    {
        if (!pushed)
        {
            pushed = true;
            GetComponent<Collider>().enabled = false;
            GetComponent<Interactable>().enabled = false;
            GetComponent<EasyAnimator>().PlayAnimation(630);
            // hitTimer is never reset after it crosses zero, so the damage happens only once.
            hitTimer = 0.9f;
        }
    }
    
    void Update()
    {
        if (hitTimer > 0)
        {
            hitTimer -= Time.deltaTime;
            if (hitTimer <= 0)
            {
                transform.Find("Gfx").GetComponent<ParticleSystem>().Play();
                foreach (Unit unit in UnitHandler.instance.GetUnitsInArea(hitPos.position, 3))
                {
                    // Half the health stat value is truncated to an int, so a stat of 101 deals
                    // 50.
                    unit.TakeDamage(new DamageHandler.Damage() { damage =  (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.5), damageType = DamageHandler.DamageType.trueDamage});
                }
            }
        }
    }
}
