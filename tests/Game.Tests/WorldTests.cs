/*
 * Checks that the open world follows the player: tile scenes load and unload, and the map name,
 * music and weather move with the player. Placed areas override the map, music and lighting while
 * the player stands inside them. A further test plays a sheet file from the MUSIC folder through
 * the player's music player. Tests wait with GameRun.Until for anything that is loaded or eased
 * over frames, and they assert at the end that no exceptions were logged.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    static bool Loaded(string tile) => SceneManager.GetSceneByName(tile).isLoaded;

    [Fact]
    public void TheWorldFollowsThePlayerAcrossTiles()
    {
        Player player = CombatTests.IntoTheWorld();
        GameRun.Until(() => AudioHandler.instance.audiosource_music.clip?.name == "1", 10);
        Assert.True(Loaded("8_14"));
        Assert.Equal("Greenhollow", EnvironmentAreaHandler.instance.currentMap.name);
        // The weather controller stays within 5 units of the player, here and again after the
        // teleport.
        Assert.InRange(Vector3.Distance(player.transform.position, WeatherController.instance.transform.position), 0, 5);

        player.Teleport(new Vector3(1650, player.transform.position.y, 150)); // Eastfield, tile 16_1
        GameRun.Until(() => Loaded("16_1") && EnvironmentAreaHandler.instance.currentMap.name == "Eastfield", 5);
        Assert.Equal("Eastfield", UI_Minimap.instance.text_area.GetText());
        GameRun.Until(() => AudioHandler.instance.audiosource_music.clip?.name == "2", 10);
        // The old tile may unload well after the new one loads, hence the longer wait.
        GameRun.Until(() => !Loaded("8_14"), 15);
        // Only the new tile remains listed, so the start tile was really dropped.
        Assert.Equal(new[] { new Vector2(16, 1) }, OpenWorldLoader.instance.loadedScenes);
        Assert.InRange(Vector3.Distance(player.transform.position, WeatherController.instance.transform.position), 0, 5);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void AreasOverrideTheMapWhileThePlayerIsInside()
    {
        Player player = CombatTests.IntoTheWorld();
        // A mill cellar as its tile would hold it: one box, sized by its scale, with music and an indoor look.
        var cellar = new GameObject("Cellar");
        cellar.transform.position = player.transform.position + new Vector3(-30, 0, 0);
        cellar.transform.localScale = new Vector3(10, 10, 10);
        var music = cellar.AddComponent<MusicArea>();
        music.musicId = 2; music.ambienceId = 3; music.priority = 1;
        cellar.AddComponent<EnvironmentArea>().map = new MapsHandler.Map { name = "Mill cellar", indoors = true, sunColor = Color.red };
        GameRun.Until(() => AudioHandler.instance.audiosource_music.clip?.name == "1", 10);

        // Moving to the box's centre puts the player inside it.
        player.Teleport(cellar.transform.position);
        GameRun.Until(() => EnvironmentAreaHandler.instance.indoors && AudioHandler.instance.currentMusic == 2, 3);
        Assert.False(EnvironmentAreaHandler.instance.sunLight.enabled);
        Assert.True(EnvironmentAreaHandler.instance.indoorLight.enabled);
        Assert.Equal("Mill cellar", UI_Minimap.instance.text_area.GetText());
        Assert.Equal(3, AudioHandler.instance.currentAmbience);
        GameRun.Until(() => AudioHandler.instance.audiosource_music.clip.name == "2", 10);
        GameRun.Seconds(2);
        Assert.InRange(EnvironmentAreaHandler.instance.indoorLight.color.g, 0, 0.05f); // eased to the area's red

        // A point 20 units from the centre is outside a box of scale 10, so the map's own look,
        // music and ambience come back.
        player.Teleport(cellar.transform.position + new Vector3(20, 0, 0));
        GameRun.Until(() => !EnvironmentAreaHandler.instance.indoors && AudioHandler.instance.currentMusic == 1 && AudioHandler.instance.currentAmbience == 1, 3);
        Assert.Equal("Greenhollow", UI_Minimap.instance.text_area.GetText());
        Assert.True(EnvironmentAreaHandler.instance.sunLight.enabled);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void PlayerPlaysASheetOfMusic()
    {
        Player player = CombatTests.IntoTheWorld();
        // The player's own sheet in MUSIC/ beside the game: the tempo, then three channels per half beat.
        Directory.CreateDirectory("MUSIC");
        // At tempo 120 a half beat lasts 0.25 s, so these three half beats take 0.75 s in all.
        File.WriteAllLines("MUSIC/worldtest.txt", new[] { "tempo=120", "c,0,0-2C,0,0-0,0,0" });
        // What the dev console's "changeinstrument 1", "changesheet worldtest" and "playmusic" call.
        MusicPlayer mp = player.musicPlayer;
        mp.ChangeInstrument(1);
        mp.customFileName = "worldtest";
        mp.PlayMusic();
        Assert.True(mp.isPlaying);
        Assert.Equal(3, mp.notes.Count);
        Assert.Equal("638", mp.sound1.clip.name);
        GameRun.Seconds(0.1f);
        // In the first half beat the first channel plays at 1.05946 to the power -12, about 0.5,
        // an octave below the clip.
        Assert.Equal(Mathf.Pow(1.05946f, -12), mp.sound1.pitch, 3);
        GameRun.Seconds(0.3f);
        // By 0.4 s the second half beat has started, and its note doubles the pitch.
        Assert.Equal(2f, mp.sound1.pitch, 2);
        GameRun.Seconds(1);
        Assert.False(mp.isPlaying); // the sheet ran out

        mp.customFileName = "nosuchsheet";
        mp.PlayMusic(); // falls back to MUSIC/main_sheet.txt, which is not there either
        Assert.False(mp.isPlaying);
        // The missing sheet leaves nothing playing and writes the error where the screen text
        // shows it.
        Assert.Contains(UnityEngine.UI.UiHost.ScreenLines(), l => l.EndsWith("Error: 'MUSIC/main_sheet.txt' could not be found."));
        File.Delete("MUSIC/worldtest.txt");
        Assert.Empty(GameRun.Exceptions);
    }
}
