// Stand-in for the screenshot share plug-in (ScreenShotShare): after a frame
// it writes the text and the link it would share to the console.
using System;
using System.Collections;

public class ScreenShotShare {
    private string mUrl;
    private string mText;
    private bool mMove;

    public void Init(string url, string text) {
        mUrl = url;
        mText = text;
    }

    public IEnumerator Share() {
        mMove = true;
        yield return null;
        Console.WriteLine("Share: " + mText.TrimEnd() + " " + mUrl);
        mMove = false;
    }

    public bool IsMove() {
        return mMove;
    }
}
