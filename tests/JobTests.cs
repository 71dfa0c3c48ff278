/*
 * Drives the whole game the way a player would, one test for each job. Each test starts from the
 * fresh scene and save folder that Game builds, sends text commands such as tap, wait, drag and
 * show through Program.Run, and checks the printed scene, the captured console log and component
 * state. Saved progress is set straight through UserData, which reaches unlocked or cleared stages
 * without playing them. Solutions come from the stage files or from the game's own trace, so a
 * test can clear a stage in a few lines. The log and console input are shared, so the order of
 * commands and of Console.SetIn calls matters.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job, driven by taps and frames as a player would.
public class JobTests : Game {
    /// <summary>
    /// Short name for the training stage type, spelled TRANING as the enum spells it.
    /// </summary>
    private const UserData.ESTAGE_TYPE TR = UserData.ESTAGE_TYPE.TRANING;

    /// <summary>
    /// The title runs a demo stage. Its board starts mixed, the Hand shows while the trace plays,
    /// and the board ends in one colour. A second and a half later the demo logs its Looping event.
    /// </summary>
    [Fact]
    public void TitleOpensWithTheDemoPlayingItsSolution() {
        ColorGame game = Get<ColorGame>("Main/GAME");
        Assert.True(Get<BottonCtrl>("Main/MENU Button/TRANING").Button);
        Assert.False(Program.Find("Main/SELECT Menu").activeSelf);
        Assert.False(IsClear(ShowBoard()));
        // Until stops at the first frame the trace moves, or after 3600 frames.
        Until(game.IsTraceMove);
        Assert.True(Program.Find("Main/GAME/GAME_Stage/Hand").activeSelf);
        Until(() => !game.IsTraceMove());
        Assert.True(IsClear(ShowBoard()));
        Run("wait 1.5");
        Assert.Contains("GA: Event Demo/Looping", mLog.ToString());
        // The demo board is four cells wide.
        Assert.Equal(4, game.GetStageWidth());
        // the start reports a mistyped number and reads on
        Console.SetIn(new StringReader("wait abc\nshow\n"));
        Program.Main();
        // The pattern expects the echoed command, one report line, then the echoed show and its
        // output, which begins with the scene root Main/.
        Assert.Matches(@"> wait abc\n.+\n> show\nMain/", mLog.ToString());
    }

    [Fact]
    public void ModeButtonOpensItsLevelListThatScrollsAndCancels() {
        Run("tap Main/MENU Button/CHALLENGE");
        // the list takes touches once each of its five visible items has come in
        Until(() => Get<BottonCtrl>("Main/SELECT Menu/Menu Base/Select Item 0/Select Item").Button);
        for ( int i = 0; i < 5; i++ ) {
            Assert.True(Get<Animator>("Main/SELECT Menu/Menu Base/Select Item " + i + "/Select Item").GetBool("Finish"));
        }
        string shown = Run("show");
        Assert.Contains("Menu Title/TitleBase/Info: CHALLENGE", shown);
        // With no clears saved, each Challenge level counts 00 of its 20 stages.
        Assert.Contains("Select Item 4/Select Item/Icon base/Text: 00/20", shown);
        Assert.Contains("Select Item 4/Select Item/Title: Challenge 5", shown);
        Assert.Contains("Select Item 4/Select Item/Info: 6x6  5 colours", shown);
        // A drag does not open the stage grid, and a second later the list rests at a local y of
        // 1.
        Run("drag Main/SELECT Menu/Menu Base/Select Item 1/Select Item 100", "wait 1");
        Assert.Equal(1f, Program.Find("Main/SELECT Menu/Menu Base").transform.localPosition.y, 3);
        Assert.False(Program.Find("Main/SELECT Stage").activeSelf);
        // Cancel gives touches back to the mode buttons, takes them from the list and turns demo
        // mode on again.
        Run("tap Main/SELECT Menu/Menu Title/TitleBase/cancel", "wait 2");
        Assert.True(Get<BottonCtrl>("Main/MENU Button/TRANING").Button);
        Assert.False(Get<BottonCtrl>("Main/SELECT Menu/Menu Base/Select Item 0/Select Item").Button);
        Assert.True(Get<ColorGame>("Main/GAME").DemoMode);
    }

    [Fact]
    public void LevelOpensItsStageGridWithEachStagesState() {
        // Four stages with non-zero saved values make the level count read 04/10. The test pairs
        // saved values 7, 5, 3 and 1 with HoshiThr, HoshiFiv, HoshiTwo and HoshiOne. Stage 5, with
        // nothing saved, shows HoshiZero, and stage 6 shows HoshiKey.
        UserData.SetClearInfo(TR, 0, 0, 7);
        UserData.SetClearInfo(TR, 0, 1, 5);
        UserData.SetClearInfo(TR, 0, 2, 3);
        UserData.SetClearInfo(TR, 0, 3, 1);
        Run("tap Main/MENU Button/TRANING", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 0/Select Item", "wait 1");
        string shown = Run("show");
        Assert.Contains("Select Item 0/Select Item/Icon base/Text: 04/10", shown);
        Assert.Contains("Stage Title/Info: Training 1", shown);
        string[] stars = { "HoshiThr", "HoshiFiv", "HoshiTwo", "HoshiOne", "HoshiZero", "HoshiKey" };
        for ( int i = 0; i < stars.Length; i++ ) {
            Assert.Contains("chip " + (i + 1).ToString("D2") + "/star: " + stars[i] + "\n", shown);
        }
        // The level has ten chips, and chip 10 is still locked.
        Assert.Contains("chip 10/star: HoshiKey", shown);
        Assert.DoesNotContain("chip 11", shown);
        // Cancel goes back one screen to the level list, where item 1 opens Training 2.
        Run("tap Main/SELECT Stage/Stage Title/cancel", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 1/Select Item", "wait 1");
        Assert.Contains("Stage Title/Info: Training 2", Run("show"));
    }

    [Fact]
    public void PlayOpensTheStageAndATapSlidesAPanelStepping() {
        OpenStage("TRANING", 0, 0);
        string shown = Run("show");
        // Strokes count from 0 of 16, and the time line ends in /38.
        Assert.Contains("Main/GAME/Pit/Pit base/stroke:    0/16", shown);
        Assert.Contains("/38\n", shown);
        Assert.Contains("Stage info: Training 1  3x3", shown);
        // Board rows read top to bottom as colour numbers, with a dot for an empty cell.
        Assert.Contains("board: 1 1 1\nboard: . 0 1\nboard: 0 1 1\ncolors: 0 1\n", shown);
        // Tapping the top-left cell empties it. The cell below, empty before, now shows colour 0,
        // and one stroke is counted.
        Run("tap " + Board + "0_0");
        shown = Run("show");
        Assert.Contains("board: . 1 1\nboard: 0 0 1\n", shown);
        Assert.Contains("stroke:    1/16", shown);
    }

    [Fact]
    public void ClearShowsTheResultAndSavesItsStars() {
        OpenStage("TRANING", 0, 0);
        // The taps stored in tr_0, played back in order, clear the stage.
        Run(Solution("tr_0"));
        string shown = Run("wait 3", "show");
        Assert.Contains("Result/StageInfo/level: Training 1", shown);
        Assert.Contains("Result/StageInfo/number: Stage 01", shown);
        // Three seconds after the clear, each of the three stars still waits on its effect.
        Assert.Contains("Star - clear: EFF WAIT\nMain/GAME/Result/Time/Star - time: EFF WAIT\nMain/GAME/Result/Stroke/Star - stroke: EFF WAIT", shown);
        Run("wait 20");
        // After twenty more seconds, each letter of CLEAR! has played its Animation at least once.
        foreach ( string letter in new string[] { "C", "L", "E", "A", "R", "!" } ) {
            Assert.True(Get<Animation>("Main/GAME/Result/CLEAR/" + letter).playCount > 0, letter);
        }
        Run("tap " + Result + "MenuBtn/menu", "wait 2");
        shown = Run("show");
        // Back on the grid, stage 1 shows three stars, stage 2 opens with none, and the level
        // counts one cleared stage.
        Assert.Contains("chip 01/star: HoshiThr", shown);
        Assert.Contains("chip 02/star: HoshiZero", shown);
        Assert.Contains("Select Item 0/Select Item/Icon base/Text: 01/10", shown);
    }

    [Fact]
    public void BackTakesTheLastStrokeBack() {
        OpenStage("TRANING", 1, 0);
        string start = ShowBoard();
        // Back undoes the one tap, so the board and the count of 0 of 18 for Training 2 are as
        // they were.
        Run("tap " + Board + "0_0", "tap " + Pit + "Back", "wait 1");
        Assert.Equal(start, ShowBoard());
        Assert.Contains("stroke:    0/18", Run("show"));
    }

    [Fact]
    public void PauseStopsTimeAndInputUntilPressedAgain() {
        OpenStage("TRANING", 0, 0);
        Run("tap " + Pit + "Play Pause");
        string paused = Run("show");
        Assert.Contains("Pause: PAUSE", paused);
        // While paused, waiting, a board tap and Menu change nothing in the show output.
        Run("wait 3", "tap " + Board + "0_0", "tap " + Pit + "Menu", "wait 1");
        Assert.Equal(paused, Run("show"));
        Run("tap " + Pit + "Play Pause", "wait 2", "tap " + Board + "0_0");
        string resumed = Run("show");
        Assert.DoesNotContain("Pause: PAUSE", resumed);
        Assert.Contains("stroke:    1/16", resumed);
        // After resuming, the clock has run on, so the time lines differ.
        Assert.NotEqual(Regex.Match(paused, "time:.*").Value, Regex.Match(resumed, "time:.*").Value);
    }

    [Fact]
    public void PitRetryAndResultRetryReloadTheStage() {
        OpenStage("TRANING", 0, 0);
        string start = ShowBoard();
        // Pit Retry restores the board and the stroke count, and logs a Retry event labelled with
        // mode, level and stage.
        Run("tap " + Board + "0_0", "tap " + Pit + "Retry", "wait 2");
        Assert.Equal(start, ShowBoard());
        Assert.Contains("stroke:    0/16", Run("show"));
        Assert.Contains("GA: Event Game/Retry/Stg_TRANING_0_0/0", mLog.ToString());
        Run(Solution("tr_0"));
        // Retry on the result screen hides the result and reloads the same board.
        Run("wait 3", "tap " + Result + "RetryBtn/retry", "wait 2");
        Assert.False(Program.Find("Main/GAME/Result").activeSelf);
        Assert.Equal(start, ShowBoard());
        Run(Solution("tr_0"));
        // On this second clear, the stroke star reads StarTrueSetup three seconds after.
        Assert.Contains("Star - stroke: StarTrueSetup", Run("wait 3", "show"));
    }

    [Fact]
    public void NextOpensTheNextStageButTheLastHasNone() {
        OpenStage("TRANING", 0, 0);
        Run(Solution("tr_0"));
        // Next logs the screen of stage 2 and shows its board.
        Run("wait 3", "tap " + Result + "NextBtn/play", "wait 3");
        Assert.Contains("GA: Screen GamePlay_TRANING_0_1", mLog.ToString());
        Assert.False(Program.Find("Main/GAME/Result").activeSelf);
        Assert.Contains("board: 0 0 0\nboard: . 1 0\nboard: 1 0 0\ncolors: 1 0\n", ShowBoard());
        // Saved clears for stages 2 to 9 unlock chip 10, which the tr_0 taps also clear.
        for ( int i = 1; i < 9; i++ ) {
            UserData.SetClearInfo(TR, 0, i, 1);
        }
        Run("tap " + Pit + "Menu", "wait 2", "tap " + Chip + "10", "wait 2");
        Run(Solution("tr_0"));
        Assert.Contains("number: Stage 10", Run("wait 3", "show"));
        // On the last stage, neither the Next button nor the movie Next button is shown.
        Assert.False(Program.Find(Result + "NextBtn/play").activeSelf);
        Assert.False(Program.Find(Result + "NextMovieBtn/movie").activeSelf);
    }

    [Fact]
    public void MenuGoesBackToGridAndListAndTheReviewUnlocksSpecial() {
        OpenStage("TRANING", 0, 0);
        Run("tap " + Pit + "Menu", "wait 2");
        // The first Menu tap from a stage goes to the grid without a dialog.
        Assert.True(Get<BottonCtrl>(Chip + "01").Button);
        Assert.DoesNotContain("Dialog:", mLog.ToString());
        // With a clear saved for level 1 stage 9, the next Menu tap shows the review dialog. The y
        // given as console input answers yes, which opens the store page and sets IsSpecialUnlock.
        UserData.SetClearInfo(TR, 1, 9, 1);
        Console.SetIn(new StringReader("y\n"));
        Run("tap " + Chip + "01", "wait 2", "tap " + Pit + "Menu", "wait 2");
        Assert.Contains("Dialog: Enjoying COLOR?", mLog.ToString());
        Assert.Contains("OpenURL: market://details?id=com.dravotia.color", mLog.ToString());
        Assert.True(UserData.IsSpecialUnlock());
        Run("tap Main/SELECT Stage/Stage Title/cancel", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 1/Select Item", "wait 1");
        Assert.Contains("Stage Title/Info: Training 2", Run("show"));
    }

    [Fact]
    public void HintPlaysAnAdThenTheSolutionThenRestarts() {
        OpenStage("TRANING", 0, 0);
        string start = ShowBoard();
        for ( int i = 0; i < 6; i++ ) {
            // Twelve extra taps come before the solution, and the result's hint button then reads
            // x 2.0.
            Run("tap " + Board + "1_1", "tap " + Board + "0_1");
        }
        Run(Solution("tr_0"));
        Assert.Contains("HintBtn/hint/Base/Info: x 2.0", Run("wait 3", "show"));
        // The result's hint plays an ad, then the solution trace with the Hand, then restores the
        // start board.
        Run("tap " + Result + "HintBtn/hint");
        ColorGame game = Get<ColorGame>("Main/GAME");
        Until(game.IsTraceMove);
        Assert.Contains("AdUnityAds: playing a video ad", mLog.ToString());
        Assert.True(Program.Find("Main/GAME/GAME_Stage/Hand").activeSelf);
        Until(() => !game.IsTraceMove());
        Assert.True(IsClear(ShowBoard()));
        Run("wait 3");
        Assert.Equal(start, ShowBoard());
        Assert.Contains("Hint/Base/Info: x 2.0", Run("show"));
        // Two hints from the pit play without another ad, and the count drops to x 1.5. The third
        // plays a second ad, and the count stays at x 1.5.
        Run("tap " + Pit + "Hint", "wait 8", "tap " + Pit + "Hint", "wait 8");
        Assert.Single(Regex.Matches(mLog.ToString(), "AdUnityAds"));
        Assert.Contains("Hint/Base/Info: x 1.5", Run("show"));
        Run("tap " + Pit + "Hint", "wait 8");
        Assert.Equal(2, Regex.Matches(mLog.ToString(), "AdUnityAds").Count);
        Assert.Contains("Hint/Base/Info: x 1.5", Run("show"));
    }

    [Fact]
    public void MovieKeyAndNextMoviePlayAnAdBeforeTheStage() {
        // A saved clear on Challenge stage 1 makes chip 02 a MovieKey chip. Tapping it plays an ad
        // that runs for a second of game time. The stage's screen is not logged half a second in,
        // but is logged after three more seconds.
        UserData.SetClearInfo(UserData.ESTAGE_TYPE.CHARENG, 0, 0, 7);
        Run("tap Main/MENU Button/CHALLENGE", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 0/Select Item", "wait 1");
        Assert.Contains("chip 02/star: MovieKey", Run("show"));
        Run("tap " + Chip + "02", "wait 0.5");
        Assert.Contains("AdUnityAds: playing a video ad", mLog.ToString());
        Assert.DoesNotContain("GamePlay_CHARENG_0_1", mLog.ToString());
        Run("wait 3");
        Assert.Contains("GA: Screen GamePlay_CHARENG_0_1", mLog.ToString());
        // In a stage opened this way, Retry takes no touches and is grey.
        Assert.False(Get<BottonCtrl>(Pit + "Retry").Button);
        Assert.Equal(Color.gray, Get<SpriteRenderer>(Pit + "Retry").color);
        Run(Solution("ch_0"));
        Run("wait 3");
        // Here Next is hidden, and NextMovie plays a second ad before stage 3 opens.
        Assert.False(Program.Find(Result + "NextBtn/play").activeSelf);
        Run("tap " + Result + "NextMovieBtn/movie", "wait 0.5");
        Assert.Equal(2, Regex.Matches(mLog.ToString(), "AdUnityAds").Count);
        Assert.DoesNotContain("GamePlay_CHARENG_0_2", mLog.ToString());
        Run("wait 3");
        Assert.Contains("GA: Screen GamePlay_CHARENG_0_2", mLog.ToString());
    }

    [Fact]
    public void ShareHidesTheButtonsSharesTheScoreAndComesBack() {
        OpenStage("TRANING", 0, 0);
        Run(Solution("tr_0"));
        Run("wait 3");
        Transform buttons = Program.Find("Main/GAME/Result/Button").transform;
        // The touch goes through the camera tagged MainCamera to the share button's screen point.
        // Two frames after release, the button group is scaled to zero width. Ten frames later it
        // is back, and the share line shows the tr_0 solution's 6 of 16 strokes.
        Touch(Camera.main.WorldToScreenPoint(Program.Find(Result + "ShareBtn/share").transform.position), 2);
        Assert.Equal(0f, buttons.localScale.x);
        Program.Frames(10);
        Assert.Equal(1f, buttons.localScale.x);
        Assert.Matches(@"Share: COLOR  Training 1  Stage 01\s+Time: +\d+/38  Stroke: +6/16 http://color\.example", mLog.ToString());
        Run("tap " + Result + "MenuBtn/menu", "wait 2");
        // The result menu still works after sharing.
        Assert.True(Get<BottonCtrl>(Chip + "01").Button);
    }

    [Fact]
    public void CrazyBuildsTheMinutesBoardAndDropsItsRecord() {
        Run("tap Main/MENU Button/CRAZY", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 0/Select Item", "wait 1");
        DateTime now = DateTime.UtcNow;
        // The seed counts minutes: a day is 1440 of them, and each month takes 32 days' worth,
        // 46080. At 10:07 on 5 March it is 3×46080 + 5×1440 + 600 + 7 = 146047. The shown number
        // may be one off if the minute turns between the game and the test.
        int seed = now.Month * 46080 + now.Day * 1440 + now.Hour * 60 + now.Minute;
        // crazy_no shows three characters before the number.
        int shownSeed = int.Parse(Get<TextMesh>("Main/SELECT Stage/Stage Base/crazy_no").text.Substring(3));
        Assert.InRange(shownSeed, seed - 1, seed + 1);
        Assert.False(Program.Find(Chip + "02").activeSelf);
        Run("tap " + Chip + "01", "wait 2");
        Assert.Equal(3, Get<ColorGame>("Main/GAME").GetStageWidth());
        // Trace plays the game's own solution and returns it as taps, and after Retry those taps
        // clear the stage.
        string[] taps = Trace();
        Run("tap " + Pit + "Retry", "wait 2");
        Run(taps);
        Assert.Matches(@"Result/StageInfo/number: No\. \d+\n", Run("wait 3", "show"));
        // The clear is saved, but leaving through Menu drops it, so chip 01 is back to HoshiZero.
        Assert.NotEqual(0, UserData.GetClearInfo(UserData.ESTAGE_TYPE.CRAZY, 0, 0));
        Run("tap " + Result + "MenuBtn/menu", "wait 2");
        Assert.Equal(0, UserData.GetClearInfo(UserData.ESTAGE_TYPE.CRAZY, 0, 0));
        Assert.Contains("chip 01/star: HoshiZero", Run("show"));
    }

    [Fact]
    public void LoadDataReadsResourcesSaveFolderAndDrivePaths() {
        OpenStage("TRANING", 0, 0);
        ColorGame game = Get<ColorGame>("Main/GAME");
        string stages = AppContext.BaseDirectory + "/Resources/Stage/";
        // The save folder gets a C: subfolder so that, with the current folder set to it below,
        // the drive path lands on the copied file.
        Directory.CreateDirectory(mSave + "/C:");
        File.Copy(stages + "tr_1.txt", mSave + "/tr_1.txt");
        File.Copy(stages + "ch_0.txt", mSave + "/C:/ch_0.txt");
        // A name between & signs is read from the save folder, and a plain name is read from
        // Resources.
        Assert.Equal(0, game.LoadData("&tr_1.txt&", 0));
        Assert.Contains("board: 2 2 2\nboard: . 0 2\nboard: 1 2 2\n", ShowBoard());
        Assert.Equal(0, game.LoadData("Stage/tr_2", 0));
        Assert.Contains("board: 2 . 1 #\n", ShowBoard());
        // a drive path goes to WWW as file:///C:/..., which the stand-in reads relative to the current folder
        string folder = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(mSave);
        try {
            Assert.Equal(0, game.LoadData("C:/ch_0.txt", 0));
        } finally {
            Directory.SetCurrentDirectory(folder);
        }
        Assert.Contains("board: 0 1 # 2\n", ShowBoard());
    }

    [Fact]
    public void InspectorSwitchesPlayTheTraceReplayItAndCloseTheGame() {
        OpenStage("TRANING", 1, 0);
        string start = ShowBoard();
        ColorGame game = Get<ColorGame>("Main/GAME");
        // TestTrace starts the trace within 0.2 seconds, shows the Hand and clears the board.
        game.TestTrace = true;
        Run("wait 0.2");
        Assert.True(game.IsTraceMove());
        Assert.True(Program.Find("Main/GAME/GAME_Stage/Hand").activeSelf);
        Until(() => !game.IsTraceMove());
        Assert.True(IsClear(ShowBoard()));
        Run("tap " + Pit + "Retry", "wait 2");
        Assert.Equal(start, ShowBoard());
        // After Retry restores the start, TestReTrace plays the trace again.
        game.TestReTrace = true;
        Run("wait 0.2");
        Assert.True(game.IsTraceMove());
        Until(() => !game.IsTraceMove());
        Assert.True(IsClear(ShowBoard()));
        // GameExit closes the stage back to the grid and takes touches from Pit Retry.
        Get<GameMainCtrl>("Main/GAME").GameExit = true;
        Run("wait 2");
        Assert.True(Get<BottonCtrl>(Chip + "01").Button);
        Assert.False(Get<BottonCtrl>(Pit + "Retry").Button);
    }
}
