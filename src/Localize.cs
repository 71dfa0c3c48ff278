/*
 * Turns message keys into text, reading the Message resource once on the first call and caching
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Localize {
    private static Dictionary<string, string> mMess;

    //---------------------------------------------------------------------.
    // from the resource Message, "key<TAB>text" a line
    public static string GetMess(string key) {
        if ( mMess == null ) {
            mMess = new Dictionary<string, string>();
            TextAsset data = (TextAsset)Resources.Load("Message");
            foreach ( string line in data.text.Split('\n') ) {
                string[] kv = line.TrimEnd('\r').Split('\t');
                // Lines without exactly one tab are skipped, and a later duplicate key replaces an
                // earlier one. An unknown key comes back unchanged.
                if ( kv.Length == 2 ) {
                    mMess[kv[0]] = kv[1];
                }
            }
        }
        string mess;
        return mMess.TryGetValue(key, out mess) ? mess : key;
    }
};
