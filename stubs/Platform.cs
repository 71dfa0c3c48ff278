// Stand-in for the Unity engine: Time, Debug, Resources, TextAsset, WWW, Application, Screen, Input, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

    public static class Time {
        /// <summary>
        /// A fixed frame time that the program itself can change, unlike Unity, where deltaTime is
        /// read-only and measured each frame.
        /// </summary>
        public static float deltaTime = 1f / 60f;
        public static float time;
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public class TextAsset : Object {
        public string text;
    }

    // Reads Resources/<name>.txt beside the program.
    public static class Resources {
        public static Object Load(string path) {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file)) {
                return null;
            }
            TextAsset asset = new TextAsset();
            asset.name = Path.GetFileName(path);
            asset.text = File.ReadAllText(file);
            return asset;
        }
    }

    // Only file:/// addresses, read from disk at once.
    public class WWW {
        public bool isDone = true;
        public string error;
        public string text;

        public WWW(string url) {
            string path = url.StartsWith("file:///") ? url.Substring(8) : url;
            if (File.Exists(path)) {
                text = File.ReadAllText(path);
            } else {
                error = "Couldn't open file " + path;
            }
        }
    }

    public static class Application {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "COLOR");

        // Leaves for the page: the engine then pauses and resumes the behaviours.
        public static void OpenURL(string url) {
            Debug.Log("OpenURL: " + url);
            Engine.mPauseStep = 1;
        }
    }

    public static class Screen {
        /// <summary>
        /// A fixed portrait size instead of the real window size that Unity reports.
        /// </summary>
        public static int width = 640;
        public static int height = 1136;
    }

    public static class Input {
        public static Vector3 mousePosition;
        internal static bool mHeld;
        internal static bool mDown;

        /// <summary>
        /// Only the left button (0) is tracked; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) {
            return button == 0 && mHeld;
        }

        public static bool GetMouseButtonDown(int button) {
            return button == 0 && mDown;
        }
    }

    // Kept in the file PlayerPrefs.txt in persistentDataPath, one "key<TAB>value" a line.
    public static class PlayerPrefs {
        private static Dictionary<string, string> mValues;

        private static string FilePath {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values {
            get {
                if (mValues == null) {
                    mValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath)) {
                        foreach (string line in File.ReadAllLines(FilePath)) {
                            string[] kv = line.Split('\t');
                            if (kv.Length == 2) {
                                mValues[kv[0]] = kv[1];
                            }
                        }
                    }
                }
                return mValues;
            }
        }

        internal static void Unload() {
            mValues = null;
        }

        public static int GetInt(string key, int defaultValue = 0) {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Values[key] = value.ToString();
        }

        public static void Save() {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) {
                lines.Add(kv.Key + "\t" + kv.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
