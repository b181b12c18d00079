/// <summary>
/// Handles a breakable display: interacting opens dialogue 4072, and picking option 1 on node 4073
/// triggers TakeItem. TakeItem plays an effect and hits the player with 5 true damage plus a
/// knockback. It then swaps the intact model for its remnants, disables the collider and sets the
/// persistent variable CryptWeaponDisplayExploded to 1. Start reads that variable, so later loads
/// show the broken state from the outset. The dialogue subscription made in Start is removed in
/// OnDestroy.
/// </summary>
public class GhastlyWeaponsSarcophagus : Interactable
{
    public static GhastlyWeaponsSarcophagus instance;

    public UnityEngine.GameObject Destructable;

    public UnityEngine.GameObject Remnants;

    private void Awake()
    {
        instance = this;
    }

    private void Interact(Interactable i)
    {
        DialogueHandler.instance.StartDialogue(4072, gameObject);
    }

    public override void Start()
    {
        base.Start();
        // A stored value of 1 means the display already broke. This branch only ever turns
        // Remnants on, so the intact state depends on Remnants being inactive in the scene.
        if (Variables.instance.GetVarIntValue("CryptWeaponDisplayExploded") == 1)
        {
            Destructable.SetActive(false);
            GetComponent<UnityEngine.Collider>().enabled = false;
            Remnants.SetActive(true);
        }
        // Must stay paired with the removal in OnDestroy; otherwise the dialogue handler's event
        // keeps a reference to this destroyed component and still calls into it.
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
        OnInteract += Interact;
    }

    private void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
    }

    private void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
    {
        if (dialogueId == "" && nodeId == 4073 && optionId == 1)
        {
            TakeItem();
        }
    }

    public void TakeItem()
    {
        UnityEngine.Debug.Log("Taking item.");
        GFXHandler.instance.PlayEffect(70, transform.position);
        DamageHandler.Damage damage = new DamageHandler.Damage
        {
            damage = 5f,
            damageType = DamageHandler.DamageType.trueDamage,
            attackerAccuracy = 100f,
            damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>
            {
                new DamageHandler.DamageEffect
                {
                    effectType = DamageHandler.DamageEffectType.knockback,
                    amount = 3f,
                    time = 2f,
                    damageDealerPosition = transform.position
                }
            }
        };
        Player.instance.TakeDamage(damage);
        Destructable.SetActive(false);
        GetComponent<UnityEngine.Collider>().enabled = false;
        Remnants.SetActive(true);
        // Persisting the flag is what lets Start rebuild the broken state on the next load.
        Variables.instance.SetVarInt("CryptWeaponDisplayExploded", 1);
    }
}
