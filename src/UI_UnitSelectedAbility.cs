/*
 * Shows a small circular icon of a unit's selected ability, floating 1.5 units above its model.
 * Add checks the unit and makes one icon per unit, retiring any earlier icon for that unit. Every
 * frame, Update keeps each icon on its unit and swaps the picture when the selected ability
 * changes. It destroys an icon when its unit is gone or dead, has no showable ability, or is 15 or
 * more units from the player. Enable and Disable only show or hide the shared container, so
 * entries keep being tracked while hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitSelectedAbility : MonoBehaviour
{
    public static UI_UnitSelectedAbility instance;
    /// <summary>
    /// Parent of every icon. It is created in Start, so Add, Enable and Disable need Start to have
    /// run first.
    /// </summary>
    LUI.LUIRect container;
    /// <summary>
    /// Each entry pairs a unit with its icon container and the ability id the icon currently shows.
    /// </summary>
    public List<SelectedAbility> selectedAbilities = new List<SelectedAbility>();

    [System.Serializable]
    public class SelectedAbility
    {
        public Unit target;
        public int currentAbilityId;
        public LUI.LUIRect container;
        public LUI.LUI_Image abiImg;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LUI.LUI_Core.instance.Setup();
        container = LUI.LUI_Core.instance.AddEmptyContainer("UnitSelectedAbility");
    }

    public void Add(Unit unit)
    {
        // The display option is checked only here, so turning it off stops new icons but leaves
        // existing ones to Update.
        if (GameplayOptions.instance.options.showSelectedAbilities == false)
        {
            return;
        }

        // Abilities flagged dontShowSelectedAbility are excluded both here and in Update.
        if (unit != null && unit.attacks.selectedAbility != null && unit.attacks.selectedAbility.dontShowSelectedAbility)
        {
            return;
        }

        if (unit != null)
        {
            if (unit.dead == false)
            {
                if (unit.attacks.selectedAbility != null)
                {
                    // An ability id of 0 or a weapon ability gets no icon.
                    if (unit.attacks.selectedAbility.abilityId != 0)
                    {
                        if (unit.attacks.selectedAbility.weaponAbility == false)
                        {
                            // Any earlier entry for the same unit loses its target, so the next
                            // Update destroys its icon and only the new one stays. Entries whose
                            // target is already cleared are skipped here.
                            foreach (var abi in selectedAbilities)
                            {
                                if (abi.target != null && abi.target.Equals(unit))
                                {
                                    abi.target = null;
                                }
                            }

                            LUI.LUIRect cont = LUI.LUI_Core.instance.AddContainer(("SelectedAbility " + unit.gameObject.name), LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(0, 0), container);
                            // Places the container at a world point 1.5 units above the unit
                            // model. Update repeats this each frame so the icon follows the unit.
                            cont.DrawAtWorldPosition(unit.unitModel.transform.position + new Vector3(0f, 1.5f, 0f));

                            // The circle image becomes a mask and the ability picture is its
                            // child, so the picture is cut to a circle. The 32-unit background is
                            // a sibling of the mask under the same container.
                            LUI.LUI_Image maskCircle = LUI.LUI_Core.instance.AddImage("Common/MaskCircle", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector3(30, 30), cont);
                            maskCircle.AddMask();

                            LUI.LUI_Image abilityImg = LUI.LUI_Core.instance.AddImage("Abilities/" + unit.attacks.selectedAbility.abilityId.ToString(), LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(30, 30), maskCircle);
                            LUI.LUI_Image abilityBg = LUI.LUI_Core.instance.AddImage(84, LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector3(32, 32), cont);
                            // currentAbilityId lets Update detect a change and reload the picture
                            // only when needed.
                            selectedAbilities.Add(new SelectedAbility { target = unit, container = cont, currentAbilityId = unit.attacks.selectedAbility.abilityId, abiImg = abilityImg });
                        }
                    }
                }
            }
        }
    }

    public void Enable()
    {
        container.SetActive(true);
    }

    public void Disable()
    {
        container.SetActive(false);
    }

    void Update()
    {
        for (int i = 0; i < selectedAbilities.Count; i++)
        {
            SelectedAbility abi = selectedAbilities[i];

            // Distance is not checked in Add, so an icon for a unit 15 or more units from the
            // player is destroyed on the first Update after it is made.
            if (abi.target != null &&
                    abi.target.dead == false &&
                    abi.target.attacks.selectedAbility != null &&
                    abi.target.attacks.selectedAbility.abilityId != 0 &&
                    abi.target.attacks.selectedAbility.dontShowSelectedAbility == false &&
                    abi.target.attacks.selectedAbility.weaponAbility == false &&
                    Vector3.Distance(abi.target.transform.position, OpenWorldLoader.instance.player.transform.position) < 15)
            {
                AbilityHandler.Ability selectedAbility = abi.target.attacks.selectedAbility;

                // Example: the unit switches from ability 12 to 40. The picture is reloaded from
                // Abilities/40 and 40 is stored, so later frames skip the reload.
                if (selectedAbility.abilityId != abi.currentAbilityId)
                {
                    abi.abiImg.SetImage("Abilities/" + selectedAbility.abilityId.ToString());
                    abi.currentAbilityId = selectedAbility.abilityId;
                }

                abi.container.DrawAtWorldPosition(abi.target.unitModel.transform.position + new Vector3(0f, 1.5f, 0f));
            }
            else
            {
                // This branch handles entries whose target Add cleared, as well as units that
                // died, moved away, or switched to a hidden, weapon or zero-id ability.
                abi.container.Destroy();
                selectedAbilities.Remove(abi);
            }
        }
    }
}
