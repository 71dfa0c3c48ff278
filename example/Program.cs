// The start: builds the scene, runs the frames and takes one command a line on standard input:
//   tap PATH            holds a touch on that object two frames, then lets go
//   drag PATH PIXELS    holds a touch there and moves it up by PIXELS, then lets go
//   wait SECONDS        runs the frames of that many seconds
//   show                every active text, the board and the colour panel
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Main rebuilds the scene on the current save folder and runs 30 frames before reading, so the
/// first command meets a settled title screen.
/// </summary>
public static class Program {
    public static void Main() {
        Scene.Build(Application.persistentDataPath);
        Frames(30);
        string line;
        while ( (line = Console.ReadLine()) != null ) {
            Console.WriteLine("> " + line);
            try {
                Console.Write(Run(line));
            } catch ( Exception e ) when ( e is ArgumentException || e is FormatException ) {
                Console.WriteLine(e.Message);
            }
        }
    }

    // Runs one command; what `show` prints comes back.
    public static string Run(string line) {
        // An empty or blank line gives words[0] == "", which case "" ignores.
        string[] words = line.Trim().Split(' ');
        // The argument is the rest of the trimmed line, not words[1], so paths with spaces such as
        // "Main/MENU Button/TRANING" stay whole.
        string arg = line.Trim().Substring(words[0].Length).Trim();
        switch ( words[0] ) {
        case "tap":
            Touch(Find(arg), 0);
            return "";
        case "drag":
            // The last space separates the count from the path: "drag A B/C 100" gives path "A
            // B/C" and 100 pixels.
            int cut = arg.LastIndexOf(' ');
            Touch(Find(arg.Substring(0, cut)), float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture));
            return "";
        case "wait":
            // There are 60 frames a second, rounded: "wait 1.5" is 90 frames and "wait 0.2" is 12.
            Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60));
            return "";
        case "show":
            return Show();
        case "":
            return "";
        }
        return "unknown command: " + line + "\n";
    }

    public static void Frames(int count) {
        for ( int i = 0; i < count; i++ ) {
            Engine.Step();
        }
    }

    // An object by its path from the scene root, "Main/GAME/...".
    public static GameObject Find(string path) {
        // The first name is searched for from the scene; each later name is looked up one level
        // down with FindChild. A step that is missing makes go null and ends in the exception
        // below.
        string[] names = path.Split('/');
        GameObject go = GameObject.Find(names[0]);
        for ( int i = 1; go != null && i < names.Length; i++ ) {
            Transform child = go.transform.FindChild(names[i]);
            go = child == null ? null : child.gameObject;
        }
        if ( go == null ) {
            throw new ArgumentException("no active object " + path);
        }
        return go;
    }

    // Touches the object's middle (a board panel through GameCamera: panels hang from their top left corner)
    // and moves the touch up by `up` pixels while it is held.
    private static void Touch(GameObject go, float up) {
        Vector3 p;
        if ( IsUnder(go, "GAME_Stage") ) {
            // The +0.5 x and -0.5 y offsets take a one-unit cell from its top left corner to its
            // middle, since y grows upward.
            p = GameObject.Find("GameCamera").GetComponent<Camera>().WorldToScreenPoint(go.transform.position + new Vector3(0.5f, -0.5f, 0));
        } else {
            p = Camera.main.WorldToScreenPoint(go.transform.position);
        }
        Engine.Touch(true, p);
        Frames(2);
        // With up = 0 (a tap) the loop is skipped and the touch never moves. Otherwise it moves in
        // ten even steps, one frame each: 100 pixels gives 10, 20, … 100.
        for ( int i = 1; up != 0 && i <= 10; i++ ) {
            Engine.Touch(true, p + new Vector3(0, up * i / 10, 0));
            Frames(1);
        }
        // The touch is released where it ended, and the 10 frames after let the game react before
        // the next command.
        Engine.Touch(false, p + new Vector3(0, up, 0));
        Frames(10);
    }

    private static bool IsUnder(GameObject go, string name) {
        for ( Transform t = go.transform; t != null; t = t.parent ) {
            if ( t.gameObject.name == name ) {
                return true;
            }
        }
        return false;
    }

    private static string PathOf(Transform t) {
        return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
    }

    // Every active text as "path: text", each star as its sprite or animation state, the board a row a line
    // (unless its panels have played out) and the colour panel,
    // each panel as the number of its colour in BlockInfo.PanelColor ("." the empty cell, "#" a wall).
    public static string Show() {
        StringBuilder sb = new StringBuilder();
        foreach ( GameObject go in Engine.SceneOrder() ) {
            TextMesh text = go.GetComponent<TextMesh>();
            if ( text != null && text.text != "" ) {
                // Line breaks become " | " so each text stays on one output line.
                sb.Append(PathOf(go.transform) + ": " + text.text.Replace("\n", " | ") + "\n");
            }
            if ( go.name.StartsWith("star", StringComparison.OrdinalIgnoreCase) ) {
                Animator anim = go.GetComponent<Animator>();
                sb.Append(PathOf(go.transform) + ": " + (anim != null ? anim.state : go.GetComponent<SpriteRenderer>().sprite.name) + "\n");
            }
        }
        GameObject game = Find("Main/GAME");
        ColorGame colorGame = game.GetComponent<ColorGame>();
        Transform block = Find("Main/GAME/GAME_Stage/BlockNode").transform;
        Transform first = block.FindChild("0_0");
        // If there is no 0_0 panel, played stays false and the rows are still printed, with "?"
        // for each missing panel.
        bool played = first != null && first.GetComponent<Animator>().state == "PanelOUT";
        for ( int y = 0; !played && y < colorGame.GetStageHeight(); y++ ) {
            List<string> row = new List<string>();
            for ( int x = 0; x < colorGame.GetStageWidth(); x++ ) {
                Transform panel = block.FindChild(x + "_" + y);
                row.Add(panel == null ? "?" : ColorName(game, panel.GetComponent<SpriteRenderer>().color));
            }
            sb.Append("board: " + string.Join(" ", row) + "\n");
        }
        List<string> colors = new List<string>();
        // There are six colour slots, panel_0 to panel_5; only the active ones are listed.
        for ( int i = 0; i <= 5; i++ ) {
            GameObject panel = Find("Main/GAME/Color Panel/Panel base").transform.FindChild("panel_" + i).gameObject;
            if ( panel.activeSelf ) {
                colors.Add(ColorName(game, panel.GetComponent<SpriteRenderer>().color));
            }
        }
        sb.Append("colors: " + string.Join(" ", colors) + "\n");
        return sb.ToString();
    }

    private static string ColorName(GameObject game, Color color) {
        if ( color.a == 0 ) {
            return ".";
        }
        // The colour is matched by Equals against PanelColor, so any colour that is not exactly in
        // the list prints "#".
        int i = Array.IndexOf(game.GetComponent<BlockInfo>().PanelColor, color);
        return i < 0 ? "#" : i.ToString();
    }
}
