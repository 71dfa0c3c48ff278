using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh scene and save folder for each test, driven as the example is.
public abstract class Game : IDisposable {
    protected readonly string mSave = Path.Combine(Path.GetTempPath(), "color-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter mLog = new StringWriter();

    protected Game() {
        Console.SetOut(mLog);
        Console.SetIn(new StringReader(""));
        Scene.Build(mSave);
        Program.Frames(30);
    }

    public void Dispose() {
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
        Run("tap Main/MENU Button/" + mode, "wait 1",
            "tap Main/SELECT Menu/Menu Base/Select Item " + level + "/Select Item", "wait 1",
            "tap Main/SELECT Stage/Stage Base/Select chip " + (stage + 1).ToString("D2"), "wait 2");
    }
}
