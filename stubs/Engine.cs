// Stand-in for the Unity engine's player loop ("Unity's part", for the example and tests):
// the scene, the frame step at 60 frames a second, the touch, and the pause after Application.OpenURL.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public static class Engine {
        internal static List<GameObject> mRoots = new List<GameObject>();
        internal static List<IEnumerator> mCoroutines = new List<IEnumerator>();
        internal static int mPauseStep;

        // A new empty scene, with its save folder.
        public static void Reset(string saveFolder) {
            mRoots.Clear();
            mCoroutines.Clear();
            mPauseStep = 0;
            Input.mHeld = false;
            Input.mDown = false;
            Application.persistentDataPath = saveFolder;
            PlayerPrefs.Unload();
        }

        // Takes an object out of the scene, as a prefab.
        public static void KeepOut(GameObject go) {
            mRoots.Remove(go);
        }

        // The touch for the next frames, in screen pixels.
        public static void Touch(bool held, Vector3 screenPos) {
            Input.mDown = held && !Input.mHeld;
            Input.mHeld = held;
            Input.mousePosition = screenPos;
        }

        // Active objects, parents before children.
        public static List<GameObject> SceneOrder() {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in mRoots.ToArray()) {
                Walk(go, list);
            }
            return list;
        }

        private static void Walk(GameObject go, List<GameObject> list) {
            if (!go.activeSelf) {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.mChildren) {
                Walk(child.gameObject, list);
            }
        }

        private static List<MonoBehaviour> Behaviours() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneOrder()) {
                foreach (Component c in go.mComponents) {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static bool Live(MonoBehaviour mb) {
            return mb.enabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy;
        }

        // One frame: Start where due, then Update, then the coroutines.
        public static void Step() {
            Time.time += Time.deltaTime;
            List<MonoBehaviour> list = Behaviours();
            if (mPauseStep > 0) {
                foreach (MonoBehaviour mb in list) {
                    mb.Send("OnApplicationPause", mPauseStep == 1);
                }
                mPauseStep = mPauseStep == 1 ? 2 : 0;
            }
            foreach (MonoBehaviour mb in list) {
                if (!mb.mStarted && Live(mb)) {
                    mb.mStarted = true;
                    mb.Send("Start");
                }
            }
            foreach (MonoBehaviour mb in list) {
                if (mb.mStarted && Live(mb)) {
                    mb.Send("Update");
                }
            }
            // Only MoveNext is called, once a frame, and the yielded value is ignored. Unity
            // instead honours it: WaitForSeconds or a nested coroutine waits.
            foreach (IEnumerator routine in mCoroutines.ToArray()) {
                if (!routine.MoveNext()) {
                    mCoroutines.Remove(routine);
                }
            }
            Input.mDown = false;
        }
    }
}
