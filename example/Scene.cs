// Does Unity's part of the scene: lays out in code the objects the scripts look up,
// with the inspector values they need (placeholder sprites and clips).
using UnityEngine;

public static class Scene {
    /// <summary>
    /// Placeholder sprite shared by buttons, icons and swatches. Build sets it before any Button
    /// call, because Button reads it and would otherwise assign null.
    /// </summary>
    private static Sprite mSprite;

    // A fresh scene with its save folder.
    public static void Build(string saveFolder) {
        Engine.Reset(saveFolder);
        mSprite = new Sprite("placeholder");

        // Tagged MainCamera so that Camera.main resolves to this camera and not to GameCamera
        // below. ScreenSizeUtility uses Camera.main to turn touch pixels into world units.
        Camera main = Add<Camera>(Obj("Main Camera", null, 0, 0));
        main.gameObject.tag = "MainCamera";
        main.orthographicSize = 5.68f;
        Add<Camera>(Obj("GameCamera", null, 0, 0));
        Add<GoogleAnalyticsV3>(Obj("GAv3", null, 0, 0));

        // GameCtrl.PlaySE takes the AudioSource and SEData from its own object, so both must sit
        // on this same object as GameCtrl.
        GameObject ctrl = Obj("GameCtrl", null, 0, 0);
        Add<GameCtrl>(ctrl);
        // Clip order follows SEData.EID, because PlaySE indexes by the enum's value: index 0 is
        // SE_FLOOR_MOVE and index 1 is JGL_CLEAR.
        Add<SEData>(ctrl).Clip = new AudioClip[] { new AudioClip("SE_FLOOR_MOVE"), new AudioClip("JGL_CLEAR") };
        Add<AudioSource>(ctrl);
        Add<TouchMng>(ctrl);
        Add<UserData>(ctrl);
        Obj("FadeMASK", null, 0, 0);
        Text("Pause", null, 0, 0, "PAUSE");

        // MenuButtonCtrl finds GAME, SELECT Menu and SELECT Stage through its parent, so all three
        // must be direct children of this root under exactly these names.
        Transform root = Obj("Main", null, 0, 0).transform;
        Anim(Obj("TITLE", Obj("WAKU Top", root, 0, 5.2f).transform, 0, 0));

        // title menu: a button a mode, below the demo board
        GameObject menu = Obj("MENU Button", root, 0, 0);
        Add<MenuButtonCtrl>(menu);
        Add<BottonRootCtrl>(menu);
        Anim(menu);
        // MenuButtonCtrl looks each button up by the names of SelectMenuCtrl.ETYPE, so these
        // strings must match them. x = -2.4 + 1.6 * i spreads the buttons at -2.4, -0.8, 0.8 and
        // 2.4.
        string[] modes = { "TRANING", "CHALLENGE", "SPECIAL", "CRAZY" };
        for ( int i = 0; i < modes.Length; i++ ) {
            Button(modes[i], menu.transform, -2.4f + 1.6f * i, -5.1f);
        }

        // level list: rows of 3 x 1 from the top, the cancel at the top left
        GameObject select = Obj("SELECT Menu", root, 3.2f, 3.2f);
        SelectMenuCtrl selectMenu = Add<SelectMenuCtrl>(select);
        selectMenu.IconBaseColor = new Color[] { new Color(0.13f, 0.59f, 0.95f), new Color(0.96f, 0.26f, 0.21f), new Color(0.61f, 0.15f, 0.69f), new Color(1f, 0.6f, 0f) };
        Add<BottonRootCtrl>(select);
        // Its parent sits at (3.2, 3.2), so this offset puts the title at (0, 5.0) relative to the
        // root.
        GameObject title = Obj("Menu Title", select.transform, -3.2f, 1.8f);
        Add<BottonRootCtrl>(title);
        // Anim returns the object it was given, so the animated TitleBase can be made and then
        // used as a parent in one line.
        GameObject titleBase = Anim(Obj("TitleBase", title.transform, 0, 0));
        Button("cancel", titleBase.transform, -2.6f, 0);
        Text("Info", titleBase.transform, 0.5f, 0, "");
        GameObject menuBase = Obj("Menu Base", select.transform, 0, 0);
        Add<ScrollCtrl>(menuBase);
        for ( int i = 0; i < 10; i++ ) {
            // Each item sits in its own holder. Items, holders and chips are all made at the local
            // origin, and nothing here spaces them.
            GameObject item = Button("Select Item", Obj("Select Item " + i, menuBase.transform, 0, 0).transform, 0, 0);
            item.GetComponent<BottonCtrl>().Scroll = true;
            // Stretches the one-unit button to three units wide. Its children inherit the scale,
            // so the icon's x of -0.4 below lands 1.2 units left of the item's centre.
            item.transform.localScale = new Vector3(3, 1, 1);
            Anim(item);
            GameObject icon = Obj("Icon base", item.transform, -0.4f, 0);
            Add<SpriteRenderer>(icon).sprite = mSprite;
            Obj("Key", icon.transform, 0, 0);
            Text("Text", icon.transform, 0, 0, "");
            Text("Title", item.transform, 0, 0.2f, "");
            Text("Info", item.transform, 0, -0.2f, "");
        }

        // stage grid: chips 1.22 apart, the cancel at the top right
        GameObject stage = Obj("SELECT Stage", root, -4.125f, 1.5f);
        SelectStageCtrl selectStage = Add<SelectStageCtrl>(stage);
        selectStage.IconChipColor = new Color[] { new Color(0.13f, 0.59f, 0.95f), new Color(0.96f, 0.26f, 0.21f), new Color(0.61f, 0.15f, 0.69f), new Color(1f, 0.6f, 0f), new Color(0.62f, 0.62f, 0.62f) };
        selectStage.HoshiZero = new Sprite("HoshiZero");
        selectStage.HoshiOne = new Sprite("HoshiOne");
        selectStage.HoshiTwo = new Sprite("HoshiTwo");
        selectStage.HoshiFiv = new Sprite("HoshiFiv");
        selectStage.HoshiThr = new Sprite("HoshiThr");
        selectStage.HoshiKey = new Sprite("HoshiKey");
        selectStage.MovieKey = new Sprite("MovieKey");
        selectStage.StarKey = new Sprite("StarKey");
        Add<BottonRootCtrl>(stage);
        Anim(stage);
        // Stage Title and Stage Base below are offset by +4.125 in x, which cancels SELECT Stage's
        // -4.125, so both sit at x 0 under the root. The title's y is 1.5 + 3.5 = 5.0.
        GameObject stageTitle = Obj("Stage Title", stage.transform, 4.125f, 3.5f);
        Text("Info", stageTitle.transform, 0, 0, "");
        Button("cancel", stageTitle.transform, 2.6f, 0);
        GameObject stageBase = Obj("Stage Base", stage.transform, 4.125f, 0);
        Add<ScrollCtrl>(stageBase);
        Text("crazy_no", stageBase.transform, 0, 0.5f, "");
        Text("crazy_info", stageBase.transform, 0, -0.5f, "");
        for ( int i = 1; i <= 50; i++ ) {
            // D2 pads to two digits, so chip 7 is named Select chip 07 and chip 50 is named Select
            // chip 50.
            GameObject chip = Button("Select chip " + i.ToString("D2"), stageBase.transform, 0, 0);
            chip.GetComponent<BottonCtrl>().Scroll = true;
            chip.GetComponent<BottonCtrl>().SelectAnimator = Anim(chip);
            Text("level", chip.transform, 0, 0, "");
            Add<SpriteRenderer>(Obj("star", chip.transform, 0, -0.3f));
        }

        Game(root);
    }

    // GAME: the board in the middle, the pit's buttons below it, the result's above it.
    private static void Game(Transform root) {
        GameObject game = Obj("GAME", root, 0, 0);
        // GameMainCtrl, ColorGame and BlockInfo all live on the GAME object. MenuButtonCtrl
        // reaches that object by name to get GameMainCtrl.
        GameMainCtrl main = Add<GameMainCtrl>(game);
        main.HintMove = new Sprite("HintMove");
        main.HintRetry = new Sprite("HintRetry");
        ColorGame colorGame = Add<ColorGame>(game);
        BlockInfo info = Add<BlockInfo>(game);
        info.Panel_Kabe = new Sprite("Panel_Kabe");
        info.Panel_None = new Sprite("Panel_None");
        info.Panel_Floor = new Sprite("Panel_Floor");
        info.PanelColor = new Color[] {
            new Color(0.96f, 0.26f, 0.21f), new Color(1f, 0.92f, 0.23f), new Color(0.3f, 0.69f, 0.31f),
            new Color(0.13f, 0.59f, 0.95f), new Color(0.61f, 0.15f, 0.69f), new Color(1f, 0.6f, 0f),
        };
        // the panel prefab, kept out of the scene
        GameObject panel = Obj("FloorPanel", null, 0, 0);
        Add<SpriteRenderer>(panel);
        Anim(panel);
        Engine.KeepOut(panel);
        colorGame.FloorPanel = panel;

        GameObject stage = Obj("GAME_Stage", game.transform, 0, 0);
        Obj("BlockNode", stage.transform, 0, 0);
        Obj("ExtenNode", stage.transform, 0, 0);
        // Reads info.Panel_Floor, so the BlockInfo sprites above must be assigned before this line
        // or the renderer would get null.
        Add<SpriteRenderer>(Obj("mov_Floor", stage.transform, 0, 0)).sprite = info.Panel_Floor;
        Add<SpriteRenderer>(Obj("Hand", stage.transform, 0, 0)).sprite = mSprite;

        GameObject pit = Obj("Pit", game.transform, 0, 0);
        Obj("Copyright", pit.transform, 0, -5.4f);
        GameObject pitBase = Obj("Pit base", pit.transform, 0, 0);
        Add<BottonRootCtrl>(pitBase);
        Anim(pitBase);
        Text("time", pitBase.transform, -1.5f, -3.6f, "");
        Text("stroke", pitBase.transform, 1.5f, -3.6f, "");
        // Five buttons follow, 1.3 apart from -2.6 to 2.6, on a row 4.6 below the pit base.
        Transform button = Obj("Button", pitBase.transform, 0, -4.6f).transform;
        Text("Info", Obj("Base", Button("Hint", button, -2.6f, 0).transform, 0, 0).transform, 0, 0, "");
        Button("Retry", button, -1.3f, 0);
        Button("Back", button, 0, 0);
        Button("Play Pause", button, 1.3f, 0);
        Button("Menu", button, 2.6f, 0);

        GameObject panelBase = Anim(Obj("Panel base", Obj("Color Panel", game.transform, 0, 0).transform, 0, 4.4f));
        Text("Stage info", panelBase.transform, 0, 0.7f, "");
        // Six swatches, one unit apart at x -2.5 to 2.5, as many as PanelColor has entries.
        for ( int i = 0; i <= 5; i++ ) {
            Add<SpriteRenderer>(Obj("panel_" + i, panelBase.transform, -2.5f + i, 0)).sprite = mSprite;
        }

        GameObject result = Obj("Result", game.transform, 0, 0);
        Add<BottonRootCtrl>(result);
        Transform stageInfo = Obj("StageInfo", result.transform, 0, 5.2f).transform;
        Anim(Text("level", stageInfo, -1, 0, "").gameObject);
        Anim(Text("number", stageInfo, 1, 0, "").gameObject);
        Transform clear = Obj("CLEAR", result.transform, -1.5f, 1).transform;
        string letters = "CLEAR!";
        for ( int i = 0; i < letters.Length; i++ ) {
            // Each letter's object is named by its one character and placed 0.6 apart, with C at 0
            // and ! at 3.0. Under CLEAR at -1.5, the word spans -1.5 to 1.5.
            GameObject letter = Obj(letters.Substring(i, 1), clear, 0.6f * i, 0);
            Add<ClearAnime>(letter);
            Add<Animation>(letter);
            // letters[i] is a char, so the name comes out as Clear - C, Clear - L and so on.
            GameObject sprite = Anim(Obj("Clear - " + letters[i], letter.transform, 0, 0));
            Add<SpriteRenderer>(sprite).sprite = mSprite;
        }
        Anim(Obj("Star - clear", Obj("Clear", result.transform, -1.5f, 0).transform, 0, 0));
        Anim(Obj("Star - time", Obj("Time", result.transform, 0, 0).transform, 0, 0));
        Anim(Obj("Star - stroke", Obj("Stroke", result.transform, 1.5f, 0).transform, 0, 0));
        // The result buttons form two rows, at y 4.9 and 3.8, with x -2.4, -0.8, 0.8 and 2.4. Two
        // of them share the name movie and differ only by their holders.
        Transform buttons = Anim(Obj("Button", result.transform, 0, 0)).transform;
        Button("retry", Obj("RetryBtn", buttons, -2.4f, 4.9f).transform, 0, 0);
        Button("play", Obj("NextBtn", buttons, -0.8f, 4.9f).transform, 0, 0);
        Button("menu", Obj("MenuBtn", buttons, 0.8f, 4.9f).transform, 0, 0);
        Button("share", Obj("ShareBtn", buttons, 2.4f, 4.9f).transform, 0, 0);
        Button("shop", Obj("ShopBtn", buttons, -2.4f, 3.8f).transform, 0, 0);
        Button("movie", Obj("NextMovieBtn", buttons, -0.8f, 3.8f).transform, 0, 0);
        Button("movie", Obj("RetryMovieBtn", buttons, 0.8f, 3.8f).transform, 0, 0);
        GameObject hint = Button("hint", Obj("HintBtn", buttons, 2.4f, 3.8f).transform, 0, 0);
        Text("Info", Obj("Base", hint.transform, 0, 0).transform, 0, 0, "");
    }

    /// <summary>
    /// With a null parent the object stays at the scene's top level, and its local position is then
    /// its world position. z is always 0.
    /// </summary>
    private static GameObject Obj(string name, Transform parent, float x, float y) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static T Add<T>(GameObject go) where T : Component, new() {
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Adds the Animator and AnimatorCtrl together, because AnimatorCtrl looks up the Animator on
    /// its own object on first use. Returns the object for chaining.
    /// </summary>
    private static GameObject Anim(GameObject go) {
        Add<Animator>(go);
        Add<AnimatorCtrl>(go);
        return go;
    }

    private static TextMesh Text(string name, Transform parent, float x, float y, string text) {
        TextMesh mesh = Add<TextMesh>(Obj(name, parent, x, y));
        mesh.text = text;
        return mesh;
    }

    // A one unit button that toggles its CheckFlag when tapped.
    private static GameObject Button(string name, Transform parent, float x, float y) {
        GameObject go = Obj(name, parent, x, y);
        Add<SpriteRenderer>(go).sprite = mSprite;
        BottonCtrl button = Add<BottonCtrl>(go);
        button.TouchChange = true;
        button.TouchAnime = true;
        return go;
    }
}
