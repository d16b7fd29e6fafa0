/*
 * Drives the game end to end through the text commands of Host.Run (press, click, drag, wait) and
 * checks the results in scene objects, UI text and PlayerPrefs. Every test starts from the
 * constructor's reset, and most reach play through Play, which opens the first level in a chosen
 * mode. The helpers read the item slots of the live LevelManager, so their results change as items
 * are found. Parallel runs are turned off because the tests share static state: PlayerPrefs,
 * Store.pays, AudioListener.pause and the host's scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this resets shared static state before every
    /// one. Prefs are cleared, the store refuses payment and sound is on, and only then does the
    /// host start, so the start sees that state.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Store.pays = false;
        AudioListener.pause = false;
        Host.Start();
    }

    /// <summary>
    /// Matches the exact object name, so clones must be looked up with their "(Clone)" suffix.
    /// </summary>
    static GameObject[] All(string name) => Engine.Active().Where(g => g.name == name).ToArray();
    static string Toast() => GameObject.Find("ToastText").GetComponent<Text>().text;
    static FindItemScript[] Slots() => Object.FindObjectOfType<LevelManager>().findItemContainer.GetComponentsInChildren<FindItemScript>();
    /// <summary>
    /// A slot with no item left holds the string "null", and those slots are dropped here.
    /// </summary>
    static string[] Listed() => Slots().Select(s => s.itemName).Where(n => n != "null").ToArray();

    /// <summary>
    /// The first "Level" button is the free level, so this always plays level index 0.
    /// </summary>
    static LevelManager Play(string mode)
    {
        Host.Run("press Level");
        Host.Run("press " + mode);
        return Object.FindObjectOfType<LevelManager>();
    }

    /// <summary>
    /// Clicks at the object's own x and y and returns the object, so callers can still inspect it
    /// after it is hidden.
    /// </summary>
    static GameObject Click(string name)
    {
        GameObject item = GameObject.Find(name);
        Host.Run("click " + item.transform.position.x + " " + item.transform.position.y);
        return item;
    }

    [Fact]
    public void ListShowsLevelsWithPaidOnesLockedAndGray()
    {
        Image[] icons = All("Level").Select(g => g.GetComponent<Image>()).ToArray();
        Assert.Equal(new[] { "GardenImage", "KitchenImage", "AtticImage" }, icons.Select(i => i.sprite.name));
        Assert.Equal(new[] { null, "GrayScale", "GrayScale" }, icons.Select(i => i.material?.name));
        Assert.Equal(2, All("Lock").Length);
        // Malformed or incomplete commands are not run: the host answers with text beginning
        // "commands".
        Assert.All(new[] { "press", "press Level x", "click 1", "drag", "wait x" }, c => Assert.StartsWith("commands", Host.Run(c)));
    }

    [Fact]
    public void DragGlidesToNearestLevel()
    {
        // Dragging left by 600 leaves the panel between stops, and after two seconds it settles at
        // -550, checked to zero decimal places.
        Host.Run("drag -600");
        Host.Run("wait 2");
        Assert.Equal(-550, CanvasLevelManager.instance.panel.anchoredPosition.x, 0);
    }

    [Fact]
    public void FreeLevelOpensTypeDialogThatCloseHides()
    {
        Host.Run("press Level");
        // Level indices start at zero, and the default of -1 shows whether any value was saved at
        // all.
        Assert.Equal(0, PlayerPrefs.GetInt(Globle.CURRENT_LEVEL, -1));
        Host.Run("press Close");
        Assert.Single(All("LevelType"));
        // Close does not hide the dialog at once; it is gone by 0.3 seconds.
        Host.Run("wait 0.3");
        Assert.Empty(All("LevelType"));
    }

    [Fact]
    public void TypeIsSavedAndPlayScreenOpens()
    {
        Play("Outline");
        Assert.Equal(Globle.LEVEL_TYPE_OUTLINE, PlayerPrefs.GetInt(Globle.LEVEL_TYPE));
        Assert.All(Slots(), s => Assert.Equal(Color.black, s.icon.color));
    }

    [Fact]
    public void UnpaidPurchasesKeepAllLocked()
    {
        // Unpaid, a locked level opens the FullVersion offer rather than the type dialog, and a
        // failed purchase leaves both locks.
        Host.Run("press Level 2");
        Host.Run("press FullVersion");
        Assert.Equal(2, All("Lock").Length);
        Assert.Single(All("FullVersion"));
        Assert.Empty(All("LevelType"));
    }

    [Fact]
    public void PaidPurchasesUnlockAtOnce()
    {
        // With paying on, opening locked level 2 already clears one lock, and buying the full
        // version clears the rest and its offer. Level 3 is then saved as index 2.
        Store.pays = true;
        Host.Run("press Level 2");
        Assert.Single(All("Lock"));
        Assert.Single(All("FullVersion"));
        Host.Run("press FullVersion");
        Assert.Empty(All("Lock"));
        Assert.Empty(All("FullVersion"));
        Host.Run("press Level 3");
        Assert.Equal(2, PlayerPrefs.GetInt(Globle.CURRENT_LEVEL));
    }

    /// <summary>
    /// Time limit 180 with six items: 60 seconds gives 3 stars, 120 gives 2, 121 gives 1, and only
    /// 5 found gives "Time Over" with 0 stars.
    /// </summary>
    [Theory]
    [InlineData(6, 60, 3, "Level Complete")]
    [InlineData(6, 120, 2, "Level Complete")]
    [InlineData(6, 121, 1, "Level Complete")]
    [InlineData(5, 180, 0, "Time Over")]
    public void ScoreShowsResultAndStarsOnPanelAndList(int found, float timer, int stars, string title)
    {
        PlayerPrefs.SetString(Globle.DISPLAY_SCREEN, "Score");
        PlayerPrefs.SetInt(Globle.ITEM_FOUND, found);
        PlayerPrefs.SetInt(Globle.ITEM_SIZE, 6);
        PlayerPrefs.SetFloat(Globle.TIMER, timer);
        PlayerPrefs.SetFloat(Globle.TIME_LIMIT, 180);
        // A second start, with DISPLAY_SCREEN set to "Score", opens straight on the score panel.
        Host.Start();
        Assert.Equal(title, Object.FindObjectOfType<ScorePanel>().titleText.text);
        // Each star is counted twice, once on the score panel and once on the level list.
        Assert.Equal(stars * 2, Engine.Active().Count(g => g.GetComponent<Image>()?.sprite?.name == "StarOn"));
        // The completed flag for level 0 is set only when at least one star is earned.
        Assert.Equal(stars > 0 ? 1 : 0, PlayerPrefs.GetInt(Globle.LEVEL_COMPLETED + 0));
        Assert.Equal("", PlayerPrefs.GetString(Globle.DISPLAY_SCREEN));
    }

    [Fact]
    public void PlayStartsWithFiveFindableItemsAndTheClock()
    {
        LevelManager manager = Play("Normal");
        Assert.Equal(5, Listed().Distinct().Count());
        Assert.All(Listed(), n => Assert.True(GameObject.Find(n).GetComponent<SceneItem>().isFindable));
        // The count is out of six items even though five slots are listed.
        Assert.Equal("0/6\nItem", manager.itemCountText.text);
        Host.Run("wait 1");
        Assert.Equal("02:58", manager.displayTimeText.text);
    }

    [Fact]
    public void SpotlightDiffusesPictureAndLightFollowsMouse()
    {
        Play("Spotlight");
        Assert.All(GameObject.Find("bg(Clone)").GetComponentsInChildren<Renderer>(), r => Assert.Equal("SpriteDiffuse", r.material.name));
        Host.Run("click 100 50");
        // The light moves to the clicked point at z = -1.
        Assert.Equal(new Vector3(100, 50, -1), GameObject.Find("Light").transform.position);
    }

    [Fact]
    public void FoundItemFliesToSlotWhichTurnsToNextItemThenEmpties()
    {
        LevelManager manager = Play("Normal");
        FindItemScript slot = Slots()[0];
        GameObject item = Click(slot.itemName);
        Assert.True(item.GetComponent<Animator>().GetBool("Click"));
        Host.Run("wait 3");
        Assert.False(item.activeSelf);
        // Vector3 == in Unity compares approximately, so this checks that the item reached the
        // slot.
        Assert.True(item.transform.position == slot.transform.position);
        Assert.DoesNotContain(item.name, Listed());
        // The slot is refilled with the sixth item, so five remain listed; after the next find
        // nothing refills it, leaving four.
        Assert.Equal(5, Listed().Length);
        Assert.Equal("1/6\nItem", manager.itemCountText.text);
        Click(Listed()[0]);
        Host.Run("wait 3");
        Assert.Equal(4, Listed().Length);
    }

    [Fact]
    public void WrongClickCostsFiveSecondsWithPenaltyAtPoint()
    {
        LevelManager manager = Play("Normal");
        Host.Run("click 10 20");
        // A click on empty space takes five seconds off the displayed clock.
        Assert.Equal("02:54", manager.displayTimeText.text);
        Assert.True(GameObject.Find("Penalty(Clone)").transform.position == new Vector3(10, 20));
    }

    [Fact]
    public void SameItemTwiceInARowIsWrong()
    {
        Play("Normal");
        Click(Listed()[0]);
        Assert.Empty(All("Penalty(Clone)"));
        // Clicking the item again at once, while it is still flying off, counts as a wrong click
        // and spawns a penalty.
        Click(Listed()[0]);
        Assert.Single(All("Penalty(Clone)"));
    }

    [Fact]
    public void AllFoundFinishesAndScoreFollows()
    {
        Play("Normal");
        for (int i = 0; i < 6; i++)
        {
            Click(Listed()[0]);
            Host.Run("wait 3");
        }
        Assert.Equal("Finish..!", Toast());
        // Six finds with three-second waits end the level, and the count is saved for the score
        // screen that opens after 1.5 seconds.
        Assert.Equal(6, PlayerPrefs.GetInt(Globle.ITEM_FOUND));
        Host.Run("wait 1.5");
        Assert.Equal("Level Complete", Object.FindObjectOfType<ScorePanel>().titleText.text);
    }

    [Fact]
    public void TimeUpEndsLevelWithTimeOver()
    {
        Play("Normal");
        Host.Run("wait 181");
        Assert.Equal("Time Over..!", Toast());
        // After waiting past the limit, the saved timer stops at the 180-second limit.
        Assert.Equal(180, PlayerPrefs.GetFloat(Globle.TIMER));
        Host.Run("wait 1.5");
        Assert.Equal("Time Over", Object.FindObjectOfType<ScorePanel>().titleText.text);
    }

    [Fact]
    public void HintShowsItemPansViewAndEmptiesBarUntilPurchased()
    {
        LevelManager manager = Play("Normal");
        Host.Run("press Hint");
        Assert.True(GameObject.Find(Listed()[0]).GetComponent<Animator>().GetBool("Hint"));
        Host.Run("wait 1");
        // One second after a hint, the bar has drained below half and the view has panned away
        // from zero.
        Assert.True(manager.hintProgress.fillAmount < 0.5f);
        Assert.NotEqual(Vector3.zero, manager.scrollRect.position);
        // Once the hint is bought, pressing Hint again brings up no modal.
        manager.hintPurchased();
        Host.Run("press Hint");
        Assert.Empty(All("Modal"));
    }

    [Fact]
    public void BoughtHintKeepsBarFull()
    {
        // Setting the bought-hint key before play keeps the bar full at 1 through repeated hints,
        // with no modal.
        PlayerPrefs.SetInt(Globle.HINT + 1, 1);
        LevelManager manager = Play("Normal");
        Host.Run("press Hint");
        Host.Run("press Hint");
        Assert.Empty(All("Modal"));
        Assert.Equal(1, manager.hintProgress.fillAmount);
    }

    [Fact]
    public void EmptyBarOffersVideoWhereNoChangesNothingAndYesRefills()
    {
        Play("Normal");
        Host.Run("press Hint");
        Host.Run("press Hint");
        // A second hint press finds the bar empty and asks about a video, where No closes and Yes
        // refills the bar.
        Assert.Equal(Globle.PROMPT_WATCH_VIDEO_FOR_HINT, GameObject.Find("Question").GetComponent<Text>().text);
        Host.Run("press No");
        Assert.Empty(All("Modal"));
        Host.Run("press Hint");
        Host.Run("press Yes");
        Assert.Equal("Now you can use hint..!", Toast());
        Host.Run("press Hint");
        Assert.Empty(All("Modal"));
    }

    [Fact]
    public void SoundTogglesPauseSavesItAndSwapsIcons()
    {
        Play("Normal");
        Host.Run("press Sound");
        Assert.True(AudioListener.pause);
        // The saved value is the opposite of the pause state: 0 while muted, 1 while sound plays.
        Assert.Equal(0, PlayerPrefs.GetInt(Globle.AUDIO_PAUSE));
        Assert.Single(All("SoundOff"));
        Host.Run("press Sound");
        Assert.False(AudioListener.pause);
        Assert.Equal(1, PlayerPrefs.GetInt(Globle.AUDIO_PAUSE));
        Assert.Single(All("SoundOn"));
    }

    [Fact]
    public void HomeGoesBackWithoutScore()
    {
        Play("Normal");
        Host.Run("press Home");
        // Home returns to the three-level list and never opens the score panel.
        Assert.Equal(3, All("Level").Length);
        Assert.Null(Object.FindObjectOfType<ScorePanel>());
    }
}
