// Stand-in for the native dialog plug-in (DialogManager): writes the dialog to the console
// and reads one line of standard input as the answer: y or yes is true, anything else or no input false.
using System;

public class DialogManager {
    public static DialogManager Instance = new DialogManager();

    private string mYes = "yes";
    private string mNo = "no";

    public void SetLabel(string yes, string no, string close) {
        mYes = yes;
        mNo = no;
    }

    public void ShowSelectDialog(string title, string message, Action<bool> callback) {
        Console.WriteLine("Dialog: " + title);
        Console.WriteLine("Dialog: " + message);
        Console.WriteLine("Dialog: [y] " + mYes + " / [n] " + mNo);
        string line = Console.ReadLine();
        string answer = line == null ? "" : line.Trim().ToLower();
        callback(answer == "y" || answer == "yes");
    }
}
