using LUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's globes at the bottom of the screen (health, mana, special power), the marker for
/// a selected special attack, and the action timer bar shown while interacting or crafting.
/// </summary>
public class UI_HUD : MonoBehaviour
{
    public static UI_HUD instance;

    class Globe
    {
        public LUI_Image background;
        public LUI_Image fill;
        public LUI_Text text;
        public float target;
    }

    LUIRect container;
    Globe health, mana, spec;

    // Shown only while the equipped weapon has a special attack.
    public GameObject specGlobe;
    public GameObject image_specSelected;

    LUIRect container_actionTimer;
    LUI_Image image_actionTimerFill;
    LUI_Text text_actionTimer;
    float actionTimer, actionTimerLength;

    void Awake()
    {
        instance = this;
    }

    public void SetupUI()
    {
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("HUD");

        health = AddGlobe("HUD/HealthGlobe", new Vector2(-320, 5), Color.red);
        mana = AddGlobe("HUD/ManaGlobe", new Vector2(320, 5), Utils.Color255(0f, 170f, 255f));
        spec = AddGlobe("HUD/SpecGlobe", new Vector2(410, 5), Utils.Color255(255f, 186f, 58f));

        spec.background.AddClickDown((x) => { UseSpecialAttack(); }, null);
        Utils.AddUIMouseHover("Special attack", spec.background);
        specGlobe = spec.background.spawnedObject;
        specGlobe.SetActive(false);

        LUI_Image selected = LUI_Core.instance.AddImage(113, Position.center, Position.center, Vector2.zero, new Vector2(80, 80), spec.background);
        selected.RaycastImage(false);
        image_specSelected = selected.spawnedObject;
        image_specSelected.SetActive(false);

        // Action timer: a bar above the action bar that fills over the given time.
        container_actionTimer = LUI_Core.instance.AddContainer("ActionTimer", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 170), new Vector2(220, 22), container);
        LUI_Image bg = LUI_Core.instance.AddImage("Common/simpleblack", Position.center, Position.center, Vector2.zero, new Vector2(220, 22), container_actionTimer);
        bg.SetImageAlpha(0.6f);
        image_actionTimerFill = LUI_Core.instance.AddImage("Common/simplewhite", Position.center, Position.center, Vector2.zero, new Vector2(216, 18), container_actionTimer);
        image_actionTimerFill.SetImageColor(Utils.Color255(255f, 186f, 58f));
        image_actionTimerFill.SetImageType(Image.Type.Filled, Image.FillMethod.Horizontal);
        text_actionTimer = LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(220, 22), container_actionTimer, "");
        text_actionTimer.AddOutline();
        container_actionTimer.SetActive(false);

        UpdateGlobesInstant();
    }

    Globe AddGlobe(string image, Vector2 pos, Color color)
    {
        Globe g = new Globe();
        g.background = LUI_Core.instance.AddImage(image, Position.bottomMiddle, Position.bottomMiddle, pos, new Vector2(80, 80), container);
        g.fill = LUI_Core.instance.AddImage("Common/simplewhite", Position.center, Position.center, Vector2.zero, new Vector2(70, 70), g.background);
        g.fill.SetImageColor(color);
        g.fill.SetImageType(Image.Type.Filled, Image.FillMethod.Vertical);
        g.fill.RaycastImage(false);
        g.text = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(80, 30), g.background, "");
        g.text.AddOutline();
        return g;
    }

    void SetGlobe(Globe g, float current, float max)
    {
        g.target = max > 0 ? Mathf.Clamp01(current / max) : 0f;
        g.text.SetText(((int)current).ToString());
    }

    public void UpdateHealth()
    {
        if (health == null || Player.instance == null) return;
        SetGlobe(health, Player.instance.currentHealth, Player.instance.stats.GetStatValue(StatsHandler.StatType.health));
    }

    public void UpdateMana()
    {
        if (mana == null || Player.instance == null) return;
        SetGlobe(mana, Player.instance.currentMana, Player.instance.stats.GetStatValue(StatsHandler.StatType.mana));
    }

    /// <summary>
    /// Special power runs from 0 to 100 (Unit.AddSpecialPower keeps it there).
    /// </summary>
    public void UpdateSpec()
    {
        if (spec == null || Player.instance == null) return;
        SetGlobe(spec, Player.instance.currentSpecialPower, 100f);
    }

    /// <summary>
    /// The globes normally ease toward their values; after a load they are set at once.
    /// </summary>
    public void UpdateGlobesInstant()
    {
        UpdateHealth();
        UpdateMana();
        UpdateSpec();
        foreach (Globe g in new[] { health, mana, spec })
        {
            if (g != null) g.fill.SetImageFillAmount(g.target);
        }
    }

    /// <summary>
    /// Selects the equipped weapon's special attack, or goes back to the default ability when it
    /// is already selected. Selecting it shows the marker (through the spellbooks' SetActiveSpell).
    /// </summary>
    public void UseSpecialAttack()
    {
        ItemHandler.Item weapon = Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon);
        if (weapon == null || weapon.specialAbility == 0) return;

        AbilityHandler.Ability selected = Player.instance.attacks.selectedAbility;
        if (selected != null && selected.abilityId == weapon.specialAbility)
        {
            Player.instance.attacks.SetDefaultAbility();
        }
        else
        {
            Player.instance.attacks.SelectAbility(weapon.specialAbility);
        }
    }

    public void ActivateActionTimer(string text, float time)
    {
        actionTimer = 0;
        actionTimerLength = time;
        text_actionTimer.SetText(text);
        image_actionTimerFill.SetImageFillAmount(0);
        container_actionTimer.SetActive(true);
    }

    public void DeactivateActionTimer()
    {
        actionTimerLength = 0;
        if (container_actionTimer != null) container_actionTimer.SetActive(false);
    }

    public void Activate()
    {
        container.SetActive(true);
    }

    public void Deactivate()
    {
        container.SetActive(false);
    }

    void Update()
    {
        if (container == null) return;

        foreach (Globe g in new[] { health, mana, spec })
        {
            g.fill.SetImageFillAmount(Mathf.MoveTowards(g.fill.image.fillAmount, g.target, 2f * Time.deltaTime));
        }

        // The bar hides itself once full, so a timer that nobody ends (crafting) goes away.
        if (actionTimerLength > 0)
        {
            actionTimer += Time.deltaTime;
            image_actionTimerFill.SetImageFillAmount(Mathf.Clamp01(actionTimer / actionTimerLength));
            if (actionTimer >= actionTimerLength)
            {
                DeactivateActionTimer();
            }
        }
    }
}
