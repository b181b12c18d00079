/*
 * Drives character creation through its on-screen clickables and checks what reaches the new
 * game's save. ClickAction finds a clickable by the name of the method it calls and by its first
 * argument, clicks it, and lets one frame pass so that the next read of the screen sees the
 * change. The first test reads the written save back by decrypting and parsing its JSON. The
 * second checks that Done refuses an overspent trait budget and asks for confirmation once the
 * budget is balanced.
 */
using System.IO;
using System.Linq;
using LUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests
{
    // Clicks the first clickable on screen whose action is the named method (with the given first value, if any); returns that value.
    internal static object ClickAction(string method, object value = null)
    {
        // First throws when no active trigger matches. Equals compares the boxed values, so a
        // passed 7 matches a stored int 7. With no value given, the first trigger for the method
        // is taken.
        var trigger = Object.FindObjectsOfType<LUI_EventTrigger_MouseClick>().First(t => t.gameObject.activeInHierarchy
            && t.pointerDownAction?.Method.Name == method && (value == null || Equals(t.pointerDownVars?[0], value)));
        // Read before the click, so the caller gets the value this trigger carried, such as the
        // colour passed to ChangeHairColor.
        object first = trigger.pointerDownVars[0];
        UiHost.Click(trigger.gameObject);
        GameRun.Frames(1);
        return first;
    }

    [Fact]
    public void ChosenLooksAndTraitGoIntoTheNewSave()
    {
        GameRun.NewGame("Char Test");
        GameRun.Until(() => UiHost.ScreenLines().Contains("[Done]"), 30);
        ClickAction("ChangeHair", 7);
        ClickAction("ChangeBeard", 1);
        ClickAction("ChangeClothes", 508);
        var hairColor = (Color)ClickAction("ChangeHairColor");
        ClickAction("SelectTrait", 12);
        // One trait costs 5 points, so 15 left means the budget starts at 20.
        Assert.Contains("Points left: 15", UiHost.ScreenLines());
        GameRun.FinishCreation();
        Assert.False(UI_CharacterCreation.instance.active);

        string file = SaveHandler.GetSaveFilePath("Char Test");
        GameRun.Until(() => File.Exists(file), 30); // the autosave, held back until creation is done
        var save = JsonUtility.FromJson<SaveHandler.Save>(Utils.Decrypt(File.ReadAllText(file)));
        Assert.Equal(7, save.savedCharacterCustomization.hairStyle);
        Assert.Equal(1, save.savedCharacterCustomization.beardStyle);
        Assert.Equal(hairColor, save.savedCharacterCustomization.hairColor);
        Assert.Contains(save.equipment, e => e.itemId == 508);
        Assert.Contains(12, save.unlockedTraits);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void TooManyTraitPointsBlockDone()
    {
        GameRun.NewGame("Trait Test");
        GameRun.Until(() => UiHost.ScreenLines().Contains("[Done]"), 30);
        foreach (int trait in new[] { 12, 13, 14, 15, 18 }) ClickAction("SelectTrait", trait); // 5 points each
        // Five traits at 5 points each take 25 from the starting 20, leaving -5.
        Assert.Contains("Points left: -5", UiHost.ScreenLines());
        Assert.True(UiHost.ClickLabel("Done"));
        GameRun.Frames(1);
        Assert.Contains("Too much knowledge would only be a curse. Select fewer traits to continue.", UiHost.ScreenLines());
        Assert.DoesNotContain("[Yes]", UiHost.ScreenLines());

        // Clicking a chosen trait again drops it and gives its 5 points back: -5 + 5 = 0.
        ClickAction("SelectTrait", 18);
        Assert.Contains("Points left: 0", UiHost.ScreenLines());
        Assert.True(UiHost.ClickLabel("Done"));
        GameRun.Frames(1);
        Assert.Contains("Are you sure you want to continue? These settings cannot be changed afterwards.", UiHost.ScreenLines());
        // The confirmation is only shown here; creation stays open because Yes is not clicked.
        Assert.True(UI_CharacterCreation.instance.active);
    }
}
