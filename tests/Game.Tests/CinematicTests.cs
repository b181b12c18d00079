using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CinematicTests
{
    // A new game through character creation and the intro cinematics, standing in the village.
    static Vector3 IntoTheWorld(string name) => GameRun.IntoTheWorld(name).transform.position;

    // A trigger box of the level, 10 x 10 round the spot (its collider is the unit box, scaled).
    static T Trigger<T>(Vector3 at) where T : Component
    {
        var box = new GameObject(typeof(T).Name, typeof(BoxCollider));
        box.transform.position = at;
        box.transform.localScale = new Vector3(10, 4, 10);
        return box.AddComponent<T>();
    }

    [Fact]
    public void ATriggerPlaysItsCinematicOncePerSave()
    {
        Vector3 start = IntoTheWorld("Cinematic Trigger");
        Trigger<CinematicTrigger>(start).cinematicId = 2;
        GameRun.Frames(2);
        Assert.True(CinematicMaster3000.instance.CinematicIsPlaying(2));
        Assert.DoesNotContain("[All]", UiHost.ScreenLines()); // the chat box is hidden while it plays
        // Phase "Walk": the player walks 3 ahead; phase "Talk": he speaks and a quest variable is set.
        GameRun.Until(() => UiHost.ScreenLines().Contains("The field is just ahead."), 5);
        Assert.InRange(Player.instance.transform.position.z - start.z, 2.8f, 3.1f);
        GameRun.Until(() => !CinematicMaster3000.instance.CinematicActive(), 5);
        Assert.Equal(1, QuestHandler.instance.GetQuestIntVar(8, 1));
        Assert.Contains("[All]", UiHost.ScreenLines());
        // Still standing in the box, it does not play again.
        GameRun.Seconds(2);
        Assert.False(CinematicMaster3000.instance.CinematicActive());
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void AQuestTriggerWaitsForItsQuestPhase()
    {
        Vector3 start = IntoTheWorld("Quest Cinematic");
        var trigger = Trigger<QuestCinematicTrigger>(start);
        trigger.cinematicId = 2;
        trigger.questReqs.Add(new QuestCinematicTrigger.QuestReq { questId = 8, questPhase = 1 });
        trigger.questVarReqs.Add(new QuestCinematicTrigger.QuestVarReq { questId = 8, varId = 1, value = 0 });
        GameRun.Seconds(1);
        Assert.False(CinematicMaster3000.instance.CinematicActive()); // quest 8 not taken yet
        QuestHandler.instance.UpdateQuest(8, 1); // the elder gives the quest
        GameRun.Frames(20);
        Assert.True(CinematicMaster3000.instance.CinematicIsPlaying(2));
        GameRun.Until(() => !CinematicMaster3000.instance.CinematicActive(), 10);
        // The cinematic set the quest variable, so the trigger's requirement no longer holds.
        GameRun.Seconds(1);
        Assert.False(CinematicMaster3000.instance.CinematicActive());
        Assert.Empty(GameRun.Exceptions);
    }
}
