using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh scene and save folder for each test, driven as the example is.
public abstract class Game : IDisposable {
    protected const string Board = "Main/GAME/GAME_Stage/BlockNode/";
    protected const string Pit = "Main/GAME/Pit/Pit base/Button/";
    protected const string Result = "Main/GAME/Result/Button/";
    protected const string Chip = "Main/SELECT Stage/Stage Base/Select chip ";
    /// <summary>
    /// Each test gets its own Guid-named save folder, so saved clears never carry into another
    /// test. Dispose deletes it.
    /// </summary>
    protected readonly string mSave = Path.Combine(Path.GetTempPath(), "color-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter mLog = new StringWriter();

    protected Game() {
        // Output goes to mLog so tests can assert on logged lines. Input is empty, so any dialog
        // reads end of input and answers false.
        Console.SetOut(mLog);
        Console.SetIn(new StringReader(""));
        Scene.Build(mSave);
        Program.Frames(30);
    }

    public void Dispose() {
        // mLog belongs to this test, so a fresh writer on the real standard output replaces it.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        if ( Directory.Exists(mSave) ) {
            Directory.Delete(mSave, true);
        }
    }

    protected string Run(params string[] lines) {
        string shown = "";
        foreach ( string line in lines ) {
            shown += Program.Run(line);
        }
        return shown;
    }

    protected static T Get<T>(string path) where T : class {
        return Program.Find(path).GetComponent<T>();
    }

    // From the title into a level's stage grid, then into a stage.
    protected void OpenStage(string mode, int level, int stage) {
        // The stage is 0-based and chips are 1-based with two digits: stage 0 taps "Select chip
        // 01".
        Run("tap Main/MENU Button/" + mode, "wait 1",
            "tap Main/SELECT Menu/Menu Base/Select Item " + level + "/Select Item", "wait 1",
            "tap " + Chip + (stage + 1).ToString("D2"), "wait 2");
    }

    // The board rows and the colour panel as `show` prints them.
    protected string ShowBoard() {
        string board = "";
        foreach ( string line in Run("show").Split('\n') ) {
            if ( line.StartsWith("board:") || line.StartsWith("colors:") ) {
                board += line + "\n";
            }
        }
        return board;
    }

    // The stored solution of a stage file (Resources/Stage/<file>.txt) as taps on the board.
    protected static string[] Solution(string file) {
        // The file is base64. Each record is a tag byte, a kind byte and a little-endian 16-bit
        // value; "V" records are 6 bytes long and the others 4. "%" ends the header.
        byte[] b = Convert.FromBase64String(File.ReadAllText(AppContext.BaseDirectory + "/Resources/Stage/" + file + ".txt").Trim());
        int w = 0, h = 0, a = 0, i = 0;
        while ( b[i] != '%' ) {
            // The shift binds tighter than |: the bytes 0x10 and 0x01 give 0x0110 = 272.
            int v = b[i + 2] | b[i + 3] << 8;
            if ( b[i] == '$' ) {
                // This skip uses w and h, so the W and H records must come before any "$" record.
                i += 2 + w * h * 4;
                continue;
            }
            w = b[i + 1] == 'W' ? v : w;
            h = b[i + 1] == 'H' ? v : h;
            a = b[i + 1] == 'A' ? v : a;
            i += b[i + 1] == 'V' ? 6 : 4;
        }
        string[] taps = new string[a];
        for ( int k = 0; k < a; k++ ) {
            // After "%" come two header bytes, then A pairs of x, y bytes, one tap each.
            taps[k] = "tap " + Board + b[i + 2 + 2 * k] + "_" + b[i + 3 + 2 * k];
        }
        return taps;
    }

    // Plays the stage's trace (the inspector's TestTrace) to its end; its strokes come back as taps on the board
    // (each stroke starts with the moving panel, mov_Floor, on the cell it leaves).
    protected string[] Trace() {
        ColorGame game = Get<ColorGame>("Main/GAME");
        Transform floor = Program.Find("Main/GAME/GAME_Stage/mov_Floor").transform;
        List<string> taps = new List<string>();
        game.TestTrace = true;
        Until(() => {
            // A tap is recorded when the stroke count rises, from mov_Floor's position at that
            // frame. The y is negated because rows go down, and rounding absorbs a panel caught
            // mid-slide.
            if ( taps.Count < game.GameStrokeCount ) {
                taps.Add("tap " + Board + (int)Math.Round(floor.localPosition.x) + "_" + (int)Math.Round(-floor.localPosition.y));
            }
            // Requiring at least one tap stops the wait from ending before the trace has started
            // moving.
            return taps.Count > 0 && !game.IsTraceMove();
        });
        return taps.ToArray();
    }

    // Holds a touch on a screen point two frames, then lets go and runs `after` frames.
    protected static void Touch(Vector3 screen, int after) {
        Engine.Touch(true, screen);
        Program.Frames(2);
        Engine.Touch(false, screen);
        Program.Frames(after);
    }

    // The screen point of a point of a board cell (fx, fy from its top left corner), through GameCamera.
    protected static Vector3 CellPoint(int x, int y, float fx, float fy) {
        Transform panel = Program.Find(Board + x + "_" + y).transform;
        // fy is measured downward, so it is negated in world space.
        return GameObject.Find("GameCamera").GetComponent<Camera>().WorldToScreenPoint(panel.position + new Vector3(fx, -fy, 0));
    }

    // Runs frames until `done`, at most a minute of game time.
    protected static void Until(Func<bool> done) {
        // 3600 frames is 60 seconds. A timeout does not fail the test; the caller's asserts do.
        for ( int i = 0; i < 3600 && !done(); i++ ) {
            Program.Frames(1);
        }
    }

    // Whether every panel of a shown board has one colour (empty cells and walls aside).
    protected static bool IsClear(string board) {
        HashSet<string> colors = new HashSet<string>();
        foreach ( string line in board.Split('\n') ) {
            if ( line.StartsWith("board: ") ) {
                // Substring(7) drops "board: ". A board printed without rows leaves no colour, so
                // IsClear gives false.
                colors.UnionWith(line.Substring(7).Split(' '));
            }
        }
        colors.ExceptWith(new string[] { ".", "#" });
        return colors.Count == 1;
    }
}
