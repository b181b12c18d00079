/*
 * Shows a floating tooltip for a trait, rebuilt on each hover call and then moved with the cursor
 * every frame. Tooltip builds the window with the name, icon, description and an optional cost or
 * price, and records the hovered image. Update keeps the window beside the cursor while that image
 * stays active and enabled and has a sprite. It calls Deactivate as soon as any of these
 * conditions fails. Callers can set customMode to pin the window to a fixed horizontal position;
 * it is reset to none whenever the tooltip closes.
 */
using UnityEngine;
using LUI;

public class UI_TraitTooltips : MonoBehaviour
{
    public static UI_TraitTooltips instance;
    void Awake()
    {
        instance = this;
    }
    LUIRect container;
    LUI_Image image_bg;
    bool lateStart = false;
    public enum TooltipMode { none, inventory };
    public TooltipMode customMode = TooltipMode.none;
    void Start()
    {
        LUI_Core.instance.Setup();
    }
    /// <summary>
    /// Unpacks the hover arguments built by callers: vars[0] is the trait id, and vars[1] is the
    /// image whose visibility controls how long the tooltip lives.
    /// </summary>
    public void Tooltip(object[] vars)
    {
        Tooltip((int)vars[0], (LUI_Image)vars[1]);
    }
    public bool active = false;
    public void Tooltip(int id, LUI_Image img)
    {
        
        // Id 0 shows nothing and leaves any current tooltip as it is.
        if (id == 0)
        {
            return;
        }
        hoveringTargetImage = img;
        Traits.Trait t = Traits.instance.GetTemplate(id);
        active = true;
        // Each call destroys the previous container, so only one tooltip exists at a time.
        if(container != null)
        {
            container.Destroy();
        }
        container = LUI_Core.instance.AddEmptyContainer("ItemTooltips");
        container.BringToFront();
        int width = 250;
        image_bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(width, 600), container.GetParentTransform());
        // The trait id is appended to the name only while debug mode is on.
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(240, 50), image_bg.GetParentTransform(), t.name + (CBDebug.instance.debug ? " (" + id + ")" : ""));
        int imageSize = 60;
        LUI_Core.instance.AddImage("Common/DefaultWindowBackgroundLight", Position.topMiddle, Position.topMiddle, new Vector2(0, -55), new Vector2(imageSize, imageSize), image_bg.GetParentTransform());        
        
        if (t.generateTrainerTierIcon != 0)
        {
            LUI_Core.instance.AddImage("Skills/" + t.trainerSkill.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(0, -60), new Vector2(imageSize - 10, imageSize - 10), image_bg.GetParentTransform());
            LUI_Core.instance.AddImage("Trainer/Tiers/" + t.generateTrainerTierIcon.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(0, -60), new Vector2(imageSize - 10, imageSize - 10), image_bg.GetParentTransform());            
        }
        else
        {
            LUI_Core.instance.AddImage("Traits/" + id.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(0, -60), new Vector2(imageSize - 10, imageSize - 10), image_bg.GetParentTransform());
        }
        int rowHeight = 25;
        LUI_Text text = null;
        if (t.description != null && t.description != "")
        {
            string extra = "";

            // The cost line appears only for paid traits the player doesn't own yet.
            if(t.cost > 0)
            {
                if (!Traits.instance.HasTrait(t.id))
                {
                    extra = "\n\n<color=yellow>Cost: " + t.cost + " gold</color>";
                }
            }

            text = LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(10, -130), new Vector2(230, rowHeight * 5), image_bg.GetParentTransform(), t.description + extra);
        }
        else
        {
            text = LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(10, -130), new Vector2(230, rowHeight * 5), image_bg.GetParentTransform(), "!! trait " + id + " description missing !!");
        }        
        // During character creation the trait's price is shown over the icon: green with a plus
        // sign when positive, red when negative, and a plain uncoloured 0.
        if(UI_CharacterCreation.instance.active)
        {
            LUI_Text t_modifier = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -75), new Vector2(60, 60), image_bg.GetParentTransform(), (t.price > 0 ? "+" : "") + t.price);
            if(t.price < 0)
            {
                t_modifier.SetTextColor(Color.red);
            }
            if(t.price > 0)
            {
                t_modifier.SetTextColor(Color.green);
            }
        }
        // Height fits the text: 140 px for the header and icon, plus the description's preferred
        // height.
        image_bg.SetSize(width, 140 + text.GetPreferredHeight());
    }

    public void Deactivate(object[] vars)
    {
        Deactivate();
        
    }
    /// <summary>
    /// Destroys only the background; the container is kept until the next Tooltip call destroys it.
    /// </summary>
    public void Deactivate()
    {
        customMode = TooltipMode.none;
        if (image_bg != null)
        {
            image_bg.Destroy();
        }
        active = false;
    }
    public LUI_Image hoveringTargetImage;
    void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
        }
        if (active)
        {
            if (hoveringTargetImage != null && hoveringTargetImage.IsActive())
            {
                if(hoveringTargetImage.image.enabled && hoveringTargetImage.image.sprite != null)
                {
                    image_bg.FollowCursor(new Vector2(25, 0));
                    image_bg.ClampRectToScreen();
                    // Inventory mode overrides the cursor-following x position by anchoring at the
                    // top right at -510, keeping only the followed y.
                    if (customMode == TooltipMode.inventory)
                    {
                        image_bg.SetAnchor(Position.topRight);
                        image_bg.SetPosition(-510, image_bg.GetPosition().y);

                    }
                    else
                    {
                        image_bg.SetAnchor(Position.topLeft);
                    }
                    container.BringToFront();
                }
                else
                {
                    Deactivate();
                }
            }
            else
            {
                Deactivate();
            }
        }
    }
}
