/*
 * Shows a salvaging window listing the inventory items that SalvagingHandler accepts, rebuilding
 * it from scratch whenever something changes. Interacting opens it, and a repeating half-second
 * tick rebuilds it while it is open and nothing is hovered, keeping the scroll position. Each row
 * offers Salvage (hidden for locked items) and a lock toggle, and both rebuild the window after
 * calling the handler. Any rebuild made while the player is 8 or more units away leaves the window
 * closed.
 */
using UnityEngine;
using System.Collections.Generic;
using Handlers;

public class Interactable_SalvagingWorkbench : Interactable
{
    /// <summary>
    /// Root of the window. Every rebuild destroys it and creates it again.
    /// </summary>
    private LUI.LUI_Image container;

    public class UIItem
    {
        public UI_Inventory.ItemSlot slot;
    }

    /// <summary>
    /// Set to the bench whose window was built most recently.
    /// </summary>
    public static Interactable_SalvagingWorkbench instance;
    public bool uiActive = false;
    /// <summary>
    /// Saved by Tick500 before a rebuild and restored on the new scroll view. Button-triggered
    /// rebuilds reuse the last saved value.
    /// </summary>
    Vector2 scrollPos = Vector2.zero;
    public List<UIItem> items = new List<UIItem>();

    public LUI.LUI_ScrollView scrollView;

    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_HighStriker_OnInteract;
        InvokeRepeating("Tick500", 1f, .5f);
        
    }

    /// <summary>
    /// Ignored while the window is already open. Refreshing is left to Tick500.
    /// </summary>
    private void Interactable_HighStriker_OnInteract(Interactable i)
    {
        if (uiActive)
        {
            return;
        }
        ActivateUI();
    }

    /// <summary>
    /// The rebuild is skipped while a tooltip or hover text is showing, so the element under the
    /// cursor stays in place.
    /// </summary>
    void Tick500()
    {
        if (uiActive)
        {
            if (!UI_ItemTooltips.instance.active)
            {
                if (UI_Cursor.instance.text_uimousehover == null || UI_Cursor.instance.text_uimousehover.text.text == "")
                {
                    if (scrollView != null)
                    {
                        scrollPos = scrollView.GetContentPosition();
                    }
                    ActivateUI();
                }
            }
        }
    }

    public Transform interactable;
    void ActivateUI()
    {

        // The old window is always destroyed first, even when the range check below then fails.
        if (container != null)
        {
            container.Destroy();
        }

        if (gameObject != null && transform != null)
        {
            if (JalvetraRuntimeUtils.DistanceToPlayer(transform.position) < 8)
            {
                instance = this;

                uiActive = true;
                container = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(500, 350));
                container.SetImageAlpha(0.95f);

                LUI.LUI_Image headerImage = LUI.LUI_Core.instance.AddImage(111, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(500, 40), container.GetParentTransform());
                headerImage.SetImageColor(Color.cyan);

                LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, Vector2.zero, new Vector2(300, 45), headerImage.GetParentTransform(), "Salvaging workbench");

                LUI.LUI_Core.instance.AddButton("Common/button_close", "", 0, LUI.Position.topRight, LUI.Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), DeactivateUI, null, container.GetParentTransform());

                scrollView = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -40), new Vector2(490, 305), container);
                scrollView.SetContentPosition(scrollPos);

                int count = 0;
                foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
                {
                    if (SalvagingHandler.instance.CanSalvage(slot.GetItem()))
                    {
                        // Rows are 45 units tall and stacked downward by count. SetContentHeight
                        // below uses the same 45.
                        LUI.LUIRect rect = LUI.LUI_Core.instance.AddContainer("Reward", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -count * 45), new Vector2(45, 45), scrollView.GetContentTransform());
                        LUI.LUI_Core.instance.AddImage("Common/Black", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(40, 40), rect);
                        LUI.LUI_Image img = LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(slot.itemId), LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(40, 40), rect);
                        LUI.LUI_Core.instance.AddImage("Common/SkillIconFrame", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(40, 40), rect);
                        img.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] {slot.itemId, img }, UI_ItemTooltips.instance.Deactivate);

                        if (!SalvagingHandler.instance.lockedItems.Contains(slot.itemId))
                        {
                            // Every click salvages, but the bench animation, sound and effect only
                            // start once the previous animation has finished.
                            LUI.LUI_Core.instance.AddButton("Salvage", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(50, -5), new Vector2(70, 35), (object[] x) => {
                                if (GetComponent<EasyAnimator>().animationFinished)
                                {
                                    GetComponent<EasyAnimator>().PlayAnimation(1087);
                                    AudioHandler.instance.PlaySound(1054, transform.position);
                                    GFXHandler.instance.PlayEffect(237, transform.position);
                                }
                    
                                SalvagingHandler.instance.SalvageItemSlot(slot);
                                ActivateUI();
                            }, null, rect);
                        }
                        

                        // Toggles the item's lock and rebuilds, which hides or shows its Salvage
                        // button.
                        LUI.LUI_Button salvageLockButton = LUI.LUI_Core.instance.AddButton("Lock", "", LUI.Position.topRight, LUI.Position.topRight, new Vector2(415, -10), new Vector2(20, 20), (object[] x) => {
                            SalvagingHandler.instance.ToggleSalvageLock(slot.itemId);
                            ActivateUI();
                        }, null, rect);
                        salvageLockButton.AddMouseHoverText("Do Not Salvage");
                        // The lock icon is dimmed while the item isn't locked.
                        if (!SalvagingHandler.instance.lockedItems.Contains(slot.itemId))
                        {
                            salvageLockButton.image.SetImageAlpha(0.3f);
                        }

                        // A null item name shows as empty text.
                        LUI.LUI_Core.AddText(15, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(120, 0), new Vector2(300, 45), rect, slot.GetItem().itemName != null ? slot.GetItem().itemName : "");
                        count++;
                    }
                }

                if(count == 0)
                {
                    LUI.LUI_Core.AddText(TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(490, 190), scrollView.GetContentTransform(), "You don't have anything to salvage.");
                }

                scrollView.SetContentHeight(45 * count);

                UI_TutorialTips.instance.ShowTip(19);

                return;
            }
        }

        // Reached only when out of range. The window was already destroyed above, so this marks it
        // closed.
        uiActive = false;
    }

    public void DeactivateUI(params object[] vars)
    {
        uiActive = false;
        if (container != null)
        {
            container.Destroy();
        }
    }
}
