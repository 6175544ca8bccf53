/*
 * Drives the main menu: panel navigation and quitting, level locking and the remembered level
 * choice, settings kept in PlayerPrefs across restarts, and button hover feedback. Restart keeps
 * PlayerPrefs, so values set before it act like earlier play.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void PanelsOpenAndBackReturnsThenLinkOpensAndQuitQuits()
    {
        foreach ((string button, string panel) in new[] { ("Levels", "LevelSelectPanel"), ("Settings", "SettingsPanel"), ("Authors", "AuthorsPanel") })
        {
            Do("click " + button);
            Assert.True(Find(panel).activeSelf);
            Assert.False(Find("MainPanel").activeSelf);

            // Only the authors panel has a link, and the test checks it through the logged open
            // line.
            if (button == "Authors")
            {
                Do("click Link");
                Assert.Contains("open https://example.com/authors", Output.ToString());
            }

            Do("click Back");
            Assert.False(Find(panel).activeSelf);
            Assert.True(Find("MainPanel").activeSelf);
        }

        Do("click Quit");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void LevelTwoOpensOnlyOnceLevelOneIsCompletedAndTheChoiceIsKept()
    {
        Do("click Levels", "click Level2");
        // The locked Level2 ignores the click: it stays gray, Level1 stays gold as the chosen
        // level, and no current level is saved.
        Assert.False(Get<Button>("Level2").interactable);
        Assert.Equal(Color.gray, Get<Image>("Level2").color);
        Assert.Equal(Color.gold, Get<Image>("Level1").color);
        Assert.False(PlayerPrefs.HasKey("CurrentLevel"));

        // With level 1 completed and the game restarted, Level2 can be chosen. The choice survives
        // another restart, so Play loads it.
        PlayerPrefs.SetInt("CompletedLevel_1", 1);
        Restart();
        Do("click Levels", "click Level2");
        Assert.Equal(Color.white, Get<Image>("Level1").color);
        Assert.Equal(Color.gold, Get<Image>("Level2").color);

        Restart();
        Do("click Play");
        Assert.Equal("Level2", SceneName);
    }

    [Theory]
    [InlineData("1.2", "2.1", true)]
    [InlineData("1.1", "2.2", false)]
    [InlineData("1.1", "1.3", false)]
    public void ALevelOpensAfterTheLastOfTheWorldBefore(string completed, string next, bool unlocked)
    {
        // Field returns the menu's own array, so writing into it changes the ids the level panel
        // is built from on the next click. Completing 1.2 opens 2.1, while completing 1.1 opens
        // neither 2.2 nor 1.3.
        Field<string[]>(Find("MenuManager").GetComponent<MenuManager>(), "_levelIds")[0] = completed;
        Field<string[]>(Find("MenuManager").GetComponent<MenuManager>(), "_levelIds")[1] = next;
        PlayerPrefs.SetInt("CompletedLevel_1", 1);
        Do("click Levels");
        Assert.Equal(unlocked, Get<Button>("Level2").interactable);
    }

    [Fact]
    public void VolumesBrightnessAndContrastAreAppliedKeptAndReset()
    {
        Do("click Settings", "slide Music 0.2", "slide Sounds 0.6", "slide Master 0.5", "slide Brightness 1.5", "slide Contrast 20", "click Back");
        AudioSource music = Find("Managers").GetComponents<AudioSource>()[1];
        ColorAdjustments colorAdjustments = (ColorAdjustments)Field<UnityEngine.Rendering.VolumeProfile>(Get<MenuManager>("MenuManager"), "_volumeProfile").components[0];
        // Music plays at its slider value times Master, 0.2 x 0.5 = 0.1, and clicks play at 0.6 x
        // 0.5 = 0.30.
        Assert.Equal(0.1f, music.volume, 3);
        Assert.Contains("sound ButtonClick volume 0.30", Output.ToString());
        Assert.Equal(1.5f, colorAdjustments.postExposure.value);
        Assert.Equal(20f, colorAdjustments.contrast.value);

        Restart();
        // After a restart the sliders show the saved values, and the music volume is applied
        // again.
        Assert.Equal(new[] { 0.2f, 0.6f, 0.5f, 1.5f, 20f }, new[] { "Music", "Sounds", "Master", "Brightness", "Contrast" }.Select(s => Get<Slider>(s).value));
        Assert.Equal(0.1f, Find("Managers").GetComponents<AudioSource>()[1].volume, 3);

        Do("click Settings", "click Reset");
        // Reset brings the music volume to 0.4, Sounds to 0.5 and Brightness to 0.
        Assert.Equal(0.4f, Find("Managers").GetComponents<AudioSource>()[1].volume, 3);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundsVolume"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("Brightness"));
    }

    [Fact]
    public void PlayLoadsTheChosenLevel()
    {
        Do("click Play");
        Assert.Equal("Level1", SceneName);
        Assert.True(Find("StartPanel").activeSelf);
    }

    [Fact]
    public void ButtonsGrowUnderThePointerAndPlayTheirSounds()
    {
        Do("hover Settings", "wait 0.2");
        // After 0.2 s under the pointer the button grows to 1.1, and it shrinks back to 1 once the
        // pointer moves to Play.
        Assert.Equal(1.1f, Find("Settings").transform.localScale.x, 3);
        Assert.Contains("sound ButtonHighlight", Output.ToString());

        Do("hover Play", "wait 0.2");
        Assert.Equal(1f, Find("Settings").transform.localScale.x, 3);

        Do("click Settings");
        Assert.Contains("sound ButtonClick", Output.ToString());
    }
}
