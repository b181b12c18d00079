using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Game data (job 5), moving (7), interactables (18) and fast travel (19). The open-world tiles hold
// only a blank ground here, so a test lays down what else a tile would hold: a wall, a door.
public class WorldMovementTests
{
    static void IntoTheWorld() => GameRun.IntoTheWorld("World Test");

    // What a level designer's tile holds: boxes that the path finder reads (walkable ground on the
    // pf_walkable layer, or a blocker); then the path map is rebuilt as after a tile load.
    static GameObject Box(string name, Vector3 pos, Vector3 size, bool walkable = true)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(walkable ? "pf_walkable" : "Default") };
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<PathFinderTerrain>().walkable = walkable;
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
        return go;
    }

    // The start tile's ground away from the village's people, the player teleported onto it as the game's
    // doors and carts do; the path map rebuilt there at once (the grid follows the player within a second).
    static Vector3 Ground()
    {
        var p = new Vector3(825, 55, 1480);
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { pos = p, overrideQueue = true });
        GameRun.Until(() => Player.instance.commands.IsIdle(), 5);
        Assert.Equal(p, Player.instance.transform.position);
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
        return p;
    }

    static void ClickAt(Vector3 world, int button = 0, int frames = 2)
    {
        EngineHost.SetMousePosition(LUI.CBUI.instance.mainCamera.WorldToScreenPoint(world));
        EngineHost.PressMouseButton(button);
        GameRun.Frames(frames);
    }

    [Fact]
    public void ClickToMoveWalksRoundAWall()
    {
        IntoTheWorld();
        Vector3 p = Ground();
        Box("wall", p + new Vector3(3, 1, 0), new Vector3(1, 2, 9), false);
        Vector3 target = p + new Vector3(6, 0, 0);
        ClickAt(target);
        Assert.True(Player.instance.commands.IsMoving());
        Assert.Contains(Player.instance.movement.pathIndicators, i => i.activeSelf);
        bool crossed = false;
        GameRun.Until(() =>
        {
            Vector3 d = Player.instance.transform.position - p;
            crossed |= d.x > 2.5f && d.x < 3.5f && Mathf.Abs(d.z) < 4.5f;
            return Player.instance.commands.IsIdle();
        }, 10);
        Assert.False(crossed);
        Assert.InRange(Vector3.Distance(Player.instance.transform.position, target), 0, 0.6f);
        Assert.DoesNotContain(Player.instance.movement.pathIndicators, i => i.activeSelf);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void RightClickADoorAndEnterIt()
    {
        IntoTheWorld();
        Vector3 p = Ground();
        // A door as a tile holds it: its collider, the spot to stand on to open it and where it leads.
        var door = new GameObject("Door") { layer = 0 };
        door.transform.position = p + new Vector3(4, 1, 4);
        door.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.2f);
        Transform Child(string name, Vector3 pos) { var t = new GameObject(name).transform; t.SetParent(door.transform); t.position = pos; return t; }
        var d = door.AddComponent<Interactable_TeleporterDoor>();
        d.objectName = "Cellar";
        d.interactPositions.Add(Child("Front", p + new Vector3(4, 0, 3)));
        d.tpTransform = Child("Inside", p + new Vector3(-10, 0, -10));
        GameRun.Frames(1);

        // Read in the frame the menu opens: the stand-in's RectTransform ignores anchors, so the menu lands off the pointer and closes.
        ClickAt(door.transform.position, 1, 1);
        Assert.Contains("[Enter - Cellar]", UiHost.ScreenLines());
        Assert.Contains("[Move here]", UiHost.ScreenLines());
        Assert.True(UiHost.ClickLabel("Enter - Cellar"));
        GameRun.Until(() => Player.instance.commands.GetCurrentCommand() is PlayerCommands.Command_CallMethod, 10);
        ClickAt(p + new Vector3(5, 0, -5)); // the way through the door cannot be cancelled
        GameRun.Until(() => Player.instance.commands.IsIdle(), 10);
        Assert.InRange(Vector3.Distance(Player.instance.transform.position, d.tpTransform.position), 0, 0.1f);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void ANailedCrateOpensOnlyWithAHatchet()
    {
        IntoTheWorld();
        Vector3 p = Ground();
        var crate = new GameObject("Crate");
        crate.transform.position = p + new Vector3(2, 0.5f, 2);
        crate.AddComponent<BoxCollider>();
        var c = crate.AddComponent<Interactable>();
        c.objectName = "Crate";
        c.checks = "HasItem=300-1";
        c.checksFailedChatMessage = "It is nailed shut.";
        c.simpleInteractableType = Interactable.SimpleInteractableTypes.chatMessage;
        c.simpleInteractableChatMessage = "The lid comes off.";
        GameRun.Frames(1);
        bool Shown(string text) => UiHost.ScreenLines().Exists(l => l.EndsWith(text));
        ClickAt(crate.transform.position);
        GameRun.Until(() => Shown("It is nailed shut."), 5);
        GameRun.Seconds(1);
        Assert.False(Shown("The lid comes off."));
        UI_Inventory.instance.AddItem(300, 1);
        ClickAt(crate.transform.position);
        GameRun.Until(() => Shown("The lid comes off."), 5);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void TheCartDriverRidesThePlayerToTheWoodsCamp()
    {
        IntoTheWorld();
        // The cart driver of the village's spawners (Data/Spawners), clicked once in view.
        NPC driver = null;
        GameRun.Until(() => (driver = NPCHandler.instance.activeNpcs.Find(n => n != null && n.npcTypeId == 5)) != null, 20);
        GameRun.Until(() => driver.GetComponentInChildren<Collider>() != null, 10);
        ClickAt(driver.transform.position + Vector3.up);
        // Each node's options can be clicked a moment after they show (UI_Dialogue.setupButtons).
        void Pick(string option)
        {
            GameRun.Until(() => DialogueHandler.instance.dialogueActive && UiHost.ScreenLines().Contains("[" + option + "]"), 10);
            GameRun.Seconds(1);
            Assert.True(UiHost.ClickLabel(option));
        }
        Pick("1: Yes, please.");
        Pick("1: The woods camp."); // Data/XMLs/FastTravelCarts.xml: to wayshrine 6
        GameRun.Until(() => Player.instance.transform.position == FastTravel.instance.GetWayshrine(6).position, 10);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void GameDataIsLoaded()
    {
        GameRun.NewGame("Data Test");
        // The arrival cinematic (Resources/Cinematics/Cinematic_27.xml) shows its note, then opens character creation.
        GameRun.Until(() => UiHost.ScreenLines().Exists(l => l.Contains("You arrive in Greenhollow.")), 30);
        GameRun.Until(() => UI_CharacterCreation.instance.active, 30);
        Assert.Equal("Pine log", ItemHandler.instance.GetItem(1).itemName);
        Assert.Equal("Village elder", NPCHandler.instance.getNpcTemplate(1).npcName);
        Assert.Equal("Grain Thieves", QuestHandler.instance.GetQuest(8).questName);
        Assert.Equal("Early riser", Traits.instance.GetTemplate(200).name);
        Assert.Equal(2, HarvestablesHandler.instance.GetTemplate(2).typeId);
        Assert.Equal("Mill cottage", PlayerHouseHandler.instance.GetHouseTemplate(5).name);
        Assert.Equal("Village goods", ShopHandler.instance.GetShop(1).name);
        Assert.Equal("Greenhollow", FastTravel.instance.GetWayshrine(1).name);
        Assert.Equal("Greenhollow stones", FastTravelPortals.instance.GetWayshrine(1).name);
        Assert.Equal("Village pier", CanoeFastTravelHandler.instance.GetLocation(1).name);
        DialogueHandler.instance.LoadDialogue("");
        Assert.StartsWith("Welcome, traveller.", DialogueHandler.instance.GetDialogue("").getNode(1).nodeText);
        Assert.Empty(GameRun.Exceptions);
    }
}
