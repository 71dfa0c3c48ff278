/*
 * These tests drive the game through its test harness: OpenStage opens a stage, Run sends text
 * commands such as tap, drag, wait and show, Touch and Engine.Touch feed raw touches at CellPoint
 * positions, and ShowBoard prints the board as "board:" rows. Assertions compare those texts, the
 * log collected in mLog and the records UserData returns. Several tests first play moves and then
 * read stars or unlock values, so UserData state built earlier in a test is what later asserts
 * check.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: ColorGame's moves, clear and stars, UserData's records, the buttons and the scroll.
public class RuleTests : Game {
    /// <summary>
    /// Short aliases for the three stage types passed to every UserData getter and setter below.
    /// </summary>
    private const UserData.ESTAGE_TYPE TR = UserData.ESTAGE_TYPE.TRANING;
    private const UserData.ESTAGE_TYPE CH = UserData.ESTAGE_TYPE.CHARENG;
    private const UserData.ESTAGE_TYPE SP = UserData.ESTAGE_TYPE.SPECIAL;

    [Fact]
    public void Move_PanelsAwayFromTheEmptyCellAndWallsStay() {
        OpenStage("TRANING", 2, 0);
        string start = ShowBoard();
        Run("tap " + Board + "3_1");
        // a touch held on the empty cell that jumps two cells down
        Engine.Touch(true, CellPoint(1, 0, 0.5f, 0.5f));
        // Two frames pass with the press held on the empty cell before the touch appears two rows
        // away.
        Program.Frames(2);
        Touch(CellPoint(1, 2, 0.5f, 0.5f), 10);
        // Neither the tap on 3_1 nor the jump may change the board.
        Assert.Equal(start, ShowBoard());
        Run("tap " + Board + "2_0", "tap " + Board + "3_0");
        // The wall "#" keeps its place in the row, and of all the touches so far only one stroke
        // is counted.
        Assert.Contains("board: 2 2 . #\n", ShowBoard());
        Assert.Contains("stroke:    1/20", Run("show"));
    }

    [Fact]
    public void Move_DiagonalTapNextToAWallDoesNotMoveIt() {
        OpenStage("TRANING", 2, 0);
        Run("tap " + Board + "2_0");
        // Offsets 0.8 and 0.2 put the touch near a corner of cell 3_1, so it is diagonal; the row
        // must still read as it did after the tap on 2_0.
        Touch(CellPoint(3, 1, 0.8f, 0.2f), 10);
        Assert.Contains("board: 2 2 . #\n", ShowBoard());
    }

    [Fact]
    public void Move_OneWayCellTakesOnlyItsDirection() {
        UserData.UnlockSpecialLock();
        OpenStage("SPECIAL", 0, 0);
        string start = ShowBoard();
        // Taps on three cells around 1_1 leave the board unchanged; only the tap on 1_0 moves a
        // panel.
        Run("tap " + Board + "0_1", "tap " + Board + "2_1", "tap " + Board + "1_2");
        Assert.Equal(start, ShowBoard());
        Run("tap " + Board + "1_0");
        Assert.Contains("board: 3 . # 0 0\nboard: 3 0 0 0 0\n", ShowBoard());
    }

    [Fact]
    public void Move_DiagonalTapSlidesTheNeighbourOnTheTouchedSide() {
        OpenStage("TRANING", 0, 0);
        // Offsets 0.2 and 0.2 touch one corner of cell 1_0; after Back undoes it, the opposite
        // corner at 0.8 and 0.8 slides a different neighbour.
        Touch(CellPoint(1, 0, 0.2f, 0.2f), 10);
        Assert.Contains("board: . 1 1\nboard: 0 0 1\n", ShowBoard());
        Run("tap " + Pit + "Back", "wait 1");
        Touch(CellPoint(1, 0, 0.8f, 0.8f), 10);
        Assert.Contains("board: 1 1 1\nboard: 1 . 1\n", ShowBoard());
    }

    [Fact]
    public void Clear_NeedsEveryPanelAtColourOneAndStarsFollowTheLimits() {
        OpenStage("TRANING", 0, 0);
        string[] solution = Solution("tr_0");
        // Five of the six solution steps leave the Result screen hidden, so the board is not yet
        // clear.
        Run(solution[0], solution[1], solution[2], solution[3], solution[4], "wait 1");
        Assert.False(Program.Find("Main/GAME/Result").activeSelf);
        // twelve strokes more: a panel there and back comes back as it was (two colours)
        for ( int i = 0; i < 6; i++ ) {
            Run("tap " + Board + "2_1", "tap " + Board + "2_2");
        }
        // The last step clears after 5 + 12 + 1 = 18 strokes, above the limit of 16.
        Run(solution[5]);
        string shown = Run("wait 3", "show");
        // A stroke count over the limit is shown inside a red colour tag.
        Assert.Contains("stroke: <color=#f44336>  18</color>/16", shown);
        Assert.Contains("Star - clear: EFF WAIT\nMain/GAME/Result/Time/Star - time: EFF WAIT\nMain/GAME/Result/Stroke/Star - stroke: WAIT", shown);
        // With the clear and time stars won and the stroke star lost, the record reads 3.
        Assert.Equal(3, UserData.GetClearInfo(TR, 0, 0));
        // Retry restarts the stage, and the solution is then replayed in full without the extra
        // strokes.
        Run("tap " + Result + "RetryBtn/retry", "wait 2", "wait 40");
        Run(solution);
        shown = Run("wait 3", "show");
        // The clear and time stars were already held, so only the stroke star plays its effect,
        // and the record rises to 7.
        Assert.Contains("Star - clear: StarTrueSetup\nMain/GAME/Result/Time/Star - time: StarTrueSetup\nMain/GAME/Result/Stroke/Star - stroke: EFF WAIT", shown);
        Assert.Equal(7, UserData.GetClearInfo(TR, 0, 0));
    }

    [Fact]
    public void Hint_InPlayComesOnlyWhenBothStarsAreLost() {
        OpenStage("TRANING", 0, 0);
        // Nine round trips make 18 strokes, over the limit of 16, yet the hint stays hidden until
        // waiting 38 also loses the time star.
        for ( int i = 0; i < 9; i++ ) {
            Run("tap " + Board + "1_1", "tap " + Board + "0_1");
        }
        Assert.False(Program.Find(Pit + "Hint").activeSelf);
        Run("wait 38");
        Assert.Contains("Hint/Base/Info: x 2.0", Run("show"));
        Run("tap " + Pit + "Hint");
        // Tapping the hint plays a video ad and logs an analytics event.
        Assert.Contains("AdUnityAds: playing a video ad\nGA: Event Game/Movie/Hinte/50", mLog.ToString());
    }

    [Fact]
    public void Back_AtZeroStrokesDoesNothing() {
        OpenStage("TRANING", 0, 0);
        string start = ShowBoard();
        // Back with no strokes changes nothing; a second Back after one undo does nothing either,
        // and the stroke count stays at 0.
        Run("tap " + Pit + "Back", "wait 1");
        Assert.Equal(start, ShowBoard());
        Run("tap " + Board + "0_0", "tap " + Pit + "Back", "wait 1", "tap " + Pit + "Back", "wait 1");
        Assert.Equal(start, ShowBoard());
        Assert.Contains("stroke:    0/16", Run("show"));
    }

    [Fact]
    public void LoadData_BrokenOrMissingFileGivesMinusOne() {
        OpenStage("TRANING", 0, 0);
        ColorGame game = Get<ColorGame>("Main/GAME");
        Directory.CreateDirectory(mSave);
        // The file holds bytes that do not load as stage data; a name between "&" signs is read
        // from the save folder written here.
        File.WriteAllText(mSave + "/broken.txt", Convert.ToBase64String(new byte[] { (byte)'@', (byte)'W', 3, 0, (byte)'X', (byte)'X', 0, 0 }));
        // LoadData returns -1 and logs its data error message.
        Assert.Equal(-1, game.LoadData("&broken.txt&", 0));
        Assert.Contains("データエラー発生!", mLog.ToString());
        // A missing absolute path, a missing resource name and a missing save name each give -1,
        // each with its own log line.
        Assert.Equal(-1, game.LoadData("C:/missing.txt", 0));
        Assert.Contains("Couldn't open file C:/missing.txt", mLog.ToString());
        Assert.Equal(-1, game.LoadData("Stage/missing", 0));
        Assert.Contains("file Stage/missing not found!!", mLog.ToString());
        Assert.Equal(-1, game.LoadData("&missing.txt&", 0));
        Assert.Contains("file &missing.txt& not found!!", mLog.ToString());
    }

    [Fact]
    public void AutoCreate_SameSeedSameBoardAndItsTraceClearsIt() {
        OpenStage("CRAZY", 3, 0);
        ColorGame game = Get<ColorGame>("Main/GAME");
        // The same seed must give the same board, while 1235 must give a different one.
        game.AutoCreate(6, 6, 5, 1234, 0);
        string board = ShowBoard();
        game.AutoCreate(6, 6, 5, 1235, 0);
        Assert.NotEqual(board, ShowBoard());
        game.AutoCreate(6, 6, 5, 1234, 0);
        // The board is compared after ResetGame on the board regenerated from seed 1234.
        game.ResetGame();
        Assert.Equal(board, ShowBoard());
        Assert.False(IsClear(board));
        // Trace replays moves that leave every panel at colour one.
        Trace();
        Assert.True(IsClear(ShowBoard()));
    }

    [Fact]
    public void UserData_OpenMovieAndNextRules() {
        // Before any clear, stage 0 reads 0, stage 1 reads -1 and CheckNextStage gives -9999.
        Assert.Equal(0, UserData.GetStarInfo(TR, 0, 0));
        Assert.Equal(-1, UserData.GetStarInfo(TR, 0, 1));
        Assert.Equal(-9999, UserData.CheckNextStage(TR, 0, 0));
        UserData.SetClearInfo(TR, 0, 0, 1);
        Assert.Equal(0, UserData.GetStarInfo(TR, 0, 1));
        Assert.Equal(1, UserData.CheckNextStage(TR, 0, 0));
        Assert.Equal(1, UserData.GetMovieView(TR, 0, 1));
        UserData.SetClearInfo(TR, 0, 9, 1);
        Assert.Equal(-9999, UserData.CheckNextStage(TR, 0, 9));
        // challenge and special levels are not bought (no store): the next stage needs a movie
        UserData.SetClearInfo(CH, 0, 0, 1);
        // In challenge stages, clearing stage 0 leaves stage 1 at -2 until SetMovieView, and
        // UseMovieView takes it back to -2.
        Assert.Equal(-2, UserData.GetStarInfo(CH, 0, 1));
        Assert.Equal(-1, UserData.CheckNextStage(CH, 0, 0));
        Assert.Equal(-1, UserData.GetStarInfo(CH, 0, 2));
        Assert.Equal(0, UserData.GetMovieView(CH, 0, 1));
        UserData.SetMovieView(CH, 0, 1);
        Assert.Equal(0, UserData.GetStarInfo(CH, 0, 1));
        Assert.Equal(1, UserData.CheckNextStage(CH, 0, 0));
        Assert.Equal(1, UserData.GetMovieView(CH, 0, 1));
        UserData.UseMovieView(CH, 0, 1);
        Assert.Equal(0, UserData.GetMovieView(CH, 0, 1));
        Assert.Equal(-2, UserData.GetStarInfo(CH, 0, 1));
        // Special stage 1 stays at -1 after the clear until UnlockSpecialLock turns it to -2.
        UserData.SetClearInfo(SP, 0, 0, 1);
        Assert.Equal(-1, UserData.GetStarInfo(SP, 0, 1));
        UserData.UnlockSpecialLock();
        Assert.Equal(-2, UserData.GetStarInfo(SP, 0, 1));
        Assert.False(UserData.GetAllUnlock() || UserData.IsMovieSkip());
    }

    [Fact]
    public void UserData_SetClearInfoKeepsStarsAndIsSaved() {
        // After the reload, 5 then 3 read back as 7, while 1 then 0 read back as 0.
        UserData.SetClearInfo(TR, 0, 0, 5);
        UserData.SetClearInfo(TR, 0, 0, 3);
        UserData.SetClearInfo(TR, 0, 1, 1);
        UserData.SetClearInfo(TR, 0, 1, 0);
        // The scene is rebuilt from the save folder, and 30 frames pass before the records are
        // read.
        Scene.Build(mSave);
        Program.Frames(30);
        Assert.Equal(7, UserData.GetClearInfo(TR, 0, 0));
        Assert.Equal(0, UserData.GetClearInfo(TR, 0, 1));
        Run("tap Main/MENU Button/TRANING", "wait 1");
        Assert.Contains("Select Item 0/Select Item/Icon base/Text: 01/10", Run("show"));
    }

    [Fact]
    public void Button_ScrollDragAndLockedChipDoNotPress() {
        Run("tap Main/MENU Button/TRANING", "wait 1", "tap Main/SELECT Menu/Menu Base/Select Item 0/Select Item", "wait 1");
        // Neither a drag of 40 from chip 01 nor a tap on locked chip 02 starts play, and chip 02's
        // CheckFlag stays false.
        Run("drag " + Chip + "01 40", "wait 1", "tap " + Chip + "02", "wait 1");
        Assert.DoesNotContain("GamePlay", mLog.ToString());
        Assert.False(Get<BottonCtrl>(Chip + "02").CheckFlag);
        // A plain tap on chip 01 then opens stage TRANING 0 0.
        Run("tap " + Chip + "01", "wait 2");
        Assert.Contains("GA: Screen GamePlay_TRANING_0_0", mLog.ToString());
    }

    [Fact]
    public void Scroll_StopsAtBothEnds() {
        Run("tap Main/MENU Button/CHALLENGE", "wait 1");
        Transform list = Program.Find("Main/SELECT Menu/Menu Base").transform;
        // A drag of 500 stops the list at 1.97, checked to three decimals, and a drag of -900
        // stops it at 0.
        Run("drag Main/SELECT Menu/Menu Base/Select Item 2/Select Item 500", "wait 1");
        Assert.Equal(1.97f, list.localPosition.y, 3);
        Run("drag Main/SELECT Menu/Menu Base/Select Item 2/Select Item -900", "wait 1");
        Assert.Equal(0f, list.localPosition.y);
    }
}
