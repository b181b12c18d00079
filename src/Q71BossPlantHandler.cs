/*
 * Runs a plant boss encounter for quest 71. A once-per-second Check sets active while the player
 * is inside the bounds box and the quest has started, then counts tentacleTimer down; at zero it
 * resets the timer with Utils.Random(1, 4) and places a magic ground damage in front of the player
 * that takes a tenth of current health and adds a buff effect. Interacting with the plant gives
 * item 871 once and moves the quest from phase 1 to 2.
 */
using UnityEngine;

public class Q71BossPlantHandler : MonoBehaviour
{
    public static Q71BossPlantHandler instance;

    public Interactable interactable;
    public bool active;
    public TriggerBox bounds;
    /// <summary>
    /// Counted in one-second Check ticks, not frames.
    /// </summary>
    public int tentacleTimer;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        interactable.OnInteract += this.OnInteract;
        InvokeRepeating("Check", 1, 1);
	}

    void Check()
    {
        if (Utils.ColliderContainsPoint(bounds.transform))
        {
            if (QuestHandler.instance.getQuestPhase(71) > 0)
            {
                Activate();
            } else
            {
                Deactivate();
            }
        } else
        {
            Deactivate();
        }
        if (active)
        {
            // With the default of 0, the first strike comes on the first active check.
            tentacleTimer--;
            if (tentacleTimer <= 0)
            {
                tentacleTimer = Utils.Random(1, 4);

                // Get a tentacle to target the player
                DamageHandler.DamageType type = DamageHandler.DamageType.magic;

                // 10% of their health
                SkillsHandler.SkillType skillRelated = SkillsHandler.SkillType.magic;
                // Damage is a tenth of current health, truncated: 95 health gives 9 and 5 gives 0,
                // while the buff amount is floored at 1.
                DamageHandler.Damage dmg = new DamageHandler.Damage()
                {
                    damage = (int)(Player.instance.currentHealth * 0.10f),
                    damageType = type,
                    skillUsed = skillRelated,
                    damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>()
                    {new DamageHandler.DamageEffect()
                    {
                        effectType = DamageHandler.DamageEffectType.buff,
                        id = 62,
                        time = 9,
                        amount = (int)Mathf.Max(1, (Player.instance.currentHealth * 0.10f))
                    }
                    }
                };

                Unit targetUnit = Player.instance;

                AudioHandler.instance.PlaySound(869, targetUnit.transform.position);
                // The effect sits 2.8 units ahead of the player, facing back at them, and the
                // ground damage is centred 3 units ahead.
                GFXHandler.instance.PlayEffectLookAt(154, new Vector3(
                    targetUnit.transform.position.x,
                    targetUnit.transform.position.y,
                    targetUnit.transform.position.z) + targetUnit.transform.forward * 2.8f, targetUnit.transform.position);
                DamageHandler.instance.AddGroundDamage(dmg, 3, new Vector3(targetUnit.transform.position.x,
                    targetUnit.transform.position.y,
                    targetUnit.transform.position.z) + targetUnit.transform.forward * 3, 1.25f, 0, 0);
            }
        }
    }

    void Activate()
    {
        if (!active)
        {
            active = true;
        }
    }

    void Deactivate()
    {
        if (active)
        {
            active = false;
        }
    }

    private void OnInteract(Interactable i)
    {
        // ItemExistsGlobal prevents a second extraction; the same chat message also appears when
        // the quest has not started.
        if (QuestHandler.instance.getQuestPhase(71) > 0 && !ItemHandler.instance.ItemExistsGlobal(871))
        {
            UI_Inventory.instance.AddItem(871, 1, true, true);

            if (QuestHandler.instance.getQuestPhase(71) == 1)
            {
                QuestHandler.instance.UpdateQuest(71, 2);
            }
        } else
        {
            UI_Chatbox.instance.AddChatMessage("You have already extracted some poison.", UI_Chatbox.MessageType.gameplay);
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
