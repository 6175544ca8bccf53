/*
 * Checks the key-choosing step before a level: dragging keys into action slots, the prompt shown
 * when a slot is left empty, keys saved for each level and reused on restart, and pausing with
 * escape.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KeysTests : GameTest
{
    [Fact]
    public void DraggedKeysBindTheirActionsAndStartBeginsOnceEverySlotIsSet()
    {
        StartLevel();
        Assert.Equal("space", Get<Image>("Jump").sprite.name);
        Assert.False(Find("StartPanel").activeSelf);
        Assert.NotNull(Player);

        // With the default keys, a is bound to MoveLeft, so holding it for 0.3 s carries the
        // player left of x -0.5.
        Do("hold a", "wait 0.3");
        Assert.True(Player.position.x < -0.5f);
    }

    [Fact]
    public void StartWithASlotLeftEmptyAsksAndNoGoesBackWhileYesStartsWithoutThatAction()
    {
        StartLevel("a d w s space");
        Assert.True(Find("StartPopup").activeSelf);

        Do("click No");
        Assert.False(Find("StartPopup").activeSelf);
        Assert.True(Find("StartPanel").activeSelf);

        Do("click Start", "click Yes", "wait 0.2", "hold e", "wait 0.1");
        Assert.False(Find("StartPanel").activeSelf);
        // The default here is null, so the check only passes if an empty binding was actually
        // saved for Interact.
        Assert.Equal("", PlayerPrefs.GetString("Bindings_1_Interact", null));
    }

    [Fact]
    public void SavedKeysFillTheSlotsNextTimeAndRestartingWithThemStartsAtOnce()
    {
        StartLevel("d a w s space e");
        Do("press escape", "click Restart");
        // The swapped list bound d to MoveLeft, and the restarted level shows that saved choice in
        // the slot.
        Assert.Equal("d", Get<Image>("MoveLeft").sprite.name);
        Assert.True(Find("StartPanel").activeSelf);

        Do("click Start");
        Assert.NotNull(Player);

        Do("press escape", "click RestartWithSavedKeys", "wait 0.1");
        Assert.False(Find("StartPanel").activeSelf);
        // With the saved swap, a is MoveRight, so holding it moves the player right.
        Do("hold a", "wait 0.3");
        Assert.True(Player.position.x > 0.5f);
    }

    [Fact]
    public void SavedKeysOfOneLevelDoNotFillAnother()
    {
        // Marking level 1 as completed opens Level2 in the level list.
        PlayerPrefs.SetInt("CompletedLevel_1", 1);
        StartLevel();
        Do("press escape", "click Menu", "click Levels", "click Level2", "click Back", "click Play");
        Assert.Equal("Level2", SceneName);
        Assert.Null(Get<Image>("MoveLeft").sprite);

        Do("click Start", "click Yes", "hold a", "wait 0.3");
        // Level2 was started with no bindings, so holding a leaves the player at x 0 to three
        // decimals.
        Assert.Equal(0, Player.position.x, 3);
    }

    [Fact]
    public void EscapePausesAndResumesAndThePanelsButtonsDoWhatTheySay()
    {
        StartLevel();
        Do("press escape");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find("PausePanel").activeSelf);

        // A time scale of 0 freezes the player even with d held.
        Do("hold d", "wait 0.5");
        Assert.Equal(0, Player.position.x, 3);

        // d is still held, so once escape resumes the game the player runs right.
        Do("press escape", "wait 0.3");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Player.position.x > 0.5f);

        Do("press escape", "click Resume");
        Assert.False(Find("PausePanel").activeSelf);
        Assert.Equal(1, Time.timeScale);

        Do("press escape", "click Menu");
        Assert.Equal("Menu", SceneName);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EscapeAlsoPausesWhileKeysAreChosen()
    {
        Do("click Play", "press escape");
        Assert.True(Find("PausePanel").activeSelf);
        Assert.True(Find("StartPanel").activeSelf);

        Do("click Restart");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find("PausePanel").activeSelf);
    }
}
