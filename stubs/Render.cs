// Stand-in for the Unity engine: Sprite, SpriteRenderer, TextMesh, Animator, Animation, Camera, AudioSource, AudioClip.
// Nothing is drawn or heard: each keeps the values the scripts set, so the example can print them.
using System.Collections.Generic;

namespace UnityEngine {

    // A blank placeholder, one unit square.
    public class Sprite : Object {
        public Sprite(string name) {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;

        // The sprite's one unit square scaled around the object's position.
        public Bounds bounds {
            get {
                Vector3 s = sprite ? transform.lossyScale : Vector3.zero;
                return new Bounds(transform.position, new Vector3(s.x, s.y, 0));
            }
        }
    }

    public class TextMesh : Component {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Component {
        public float speed = 1f;
        private Dictionary<string, bool> mBools = new Dictionary<string, bool>();

        // The state last played, for the example to show.
        public string state { get; private set; }

        public bool GetBool(string name) {
            bool value;
            return mBools.TryGetValue(name, out value) && value;
        }

        public void SetBool(string name, bool value) {
            mBools[name] = value;
        }

        public void Play(string stateName) {
            state = stateName;
        }
    }

    public class Animation : Component {
        public int playCount { get; private set; }

        public void Play() {
            playCount++;
        }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;

        // The camera tagged MainCamera.
        public static Camera main {
            get {
                foreach (GameObject go in Engine.SceneOrder()) {
                    if (go.tag == "MainCamera") {
                        return go.GetComponent<Camera>();
                    }
                }
                return null;
            }
        }

        private float aspect {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public class AudioClip : Object {
        public AudioClip(string name) {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour {
        // The clips played so far, in order.
        public List<string> played = new List<string>();

        public void PlayOneShot(AudioClip clip) {
            played.Add(clip.name);
            Debug.Log("AudioSource: " + clip.name);
        }
    }
}
