// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;
        internal bool mDestroyed;

        // Unity's "if (obj)": false for null or destroyed.
        public static implicit operator bool(Object obj) {
            return obj != null && !obj.mDestroyed;
        }

        public static Object Instantiate(Object original) {
            // Only a GameObject can be passed here, since any other Object fails the cast, while
            // Unity's Instantiate also clones a Component with its GameObject and returns the
            // copied component.
            return ((GameObject)original).Clone(null);
        }

        /// <summary>
        /// Takes effect at once and ignores anything but a GameObject, whereas Unity destroys at
        /// the end of the frame and also removes a destroyed component from its object.
        /// </summary>
        public static void Destroy(Object obj) {
            GameObject go = obj as GameObject;
            if (go != null) {
                go.MarkDestroyed();
                go.transform.parent = null;
            }
        }

        public static void DestroyObject(Object obj) {
            Destroy(obj);
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }

        // Components on this object and its children, inactive objects left out (as Unity's default).
        public T[] GetComponentsInChildren<T>() where T : class {
            List<T> list = new List<T>();
            if (gameObject.activeInHierarchy) {
                gameObject.Collect(list);
            }
            return list.ToArray();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool mStarted;

        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) {
                Engine.mCoroutines.Add(routine);
            }
        }

        private static Dictionary<string, MethodInfo> mMessages = new Dictionary<string, MethodInfo>();

        // Calls the message method (Awake, Start, Update ...) where the behaviour has one.
        internal void Send(string message, params object[] args) {
            string key = GetType().FullName + "." + message;
            MethodInfo m;
            if (!mMessages.TryGetValue(key, out m)) {
                m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                mMessages[key] = m;
            }
            if (m != null) {
                m.Invoke(this, args);
            }
        }
    }

    public class GameObject : Object {
        public Transform transform;
        public string tag = "Untagged";
        internal List<Component> mComponents = new List<Component>();
        private bool mActive = true;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            mComponents.Add(transform);
            Engine.mRoots.Add(this);
        }

        public bool activeSelf {
            get { return mActive; }
        }

        public bool activeInHierarchy {
            get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable message is sent to the
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) {
            mActive = value;
        }

        /// <summary>
        /// Awake is sent at once even on an inactive object, and no OnEnable follows, whereas Unity
        /// delays Awake on inactive objects until they are activated.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            c.gameObject = this;
            mComponents.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) {
                mb.Send("Awake");
            }
            return c;
        }

        public T GetComponent<T>() where T : class {
            foreach (Component c in mComponents) {
                T t = c as T;
                if (t != null) {
                    return t;
                }
            }
            return null;
        }

        // Active objects only, as Unity's GameObject.Find.
        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.SceneOrder()) {
                if (go.name == name) {
                    return go;
                }
            }
            return null;
        }

        internal void Collect<T>(List<T> list) where T : class {
            foreach (Component c in mComponents) {
                T t = c as T;
                if (t != null) {
                    list.Add(t);
                }
            }
            foreach (Transform child in transform.mChildren) {
                if (child.gameObject.activeSelf) {
                    child.gameObject.Collect(list);
                }
            }
        }

        internal void MarkDestroyed() {
            mDestroyed = true;
            foreach (Component c in mComponents) {
                c.mDestroyed = true;
            }
            foreach (Transform child in transform.mChildren) {
                child.gameObject.MarkDestroyed();
            }
        }

        // A copy with its children and the public fields of its components.
        internal GameObject Clone(Transform parent) {
            GameObject go = new GameObject(parent == null ? name + "(Clone)" : name);
            go.mActive = mActive;
            go.tag = tag;
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            if (parent != null) {
                go.transform.parent = parent;
            }
            foreach (Component c in mComponents) {
                if (c is Transform) {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                    if (f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Object)) {
                        f.SetValue(copy, f.GetValue(c));
                    }
                }
                copy.name = c.name;
                copy.gameObject = go;
                go.mComponents.Add(copy);
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null) {
                    mb.Send("Awake");
                }
            }
            foreach (Transform child in transform.mChildren) {
                child.gameObject.Clone(go.transform);
            }
            return go;
        }
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();

        public Transform parent {
            get { return mParent; }
            // The local position and scale are kept as they are, so the world position changes;
            // Unity's parent setter keeps the world position instead.
            set {
                if (mParent != null) {
                    mParent.mChildren.Remove(this);
                } else {
                    Engine.mRoots.Remove(gameObject);
                }
                mParent = value;
                if (mParent != null) {
                    mParent.mChildren.Add(this);
                } else if (!mDestroyed) {
                    Engine.mRoots.Add(gameObject);
                }
            }
        }

        public int childCount {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index) {
            return mChildren[index];
        }

        public Transform FindChild(string name) {
            foreach (Transform child in mChildren) {
                if (child.gameObject.name == name) {
                    return child;
                }
            }
            return null;
        }

        // The scale of this object in the world (no rotation in the stand-in).
        public Vector3 lossyScale {
            get {
                if (mParent == null) {
                    return localScale;
                }
                Vector3 p = mParent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Vector3 position {
            get {
                if (mParent == null) {
                    return localPosition;
                }
                Vector3 s = mParent.lossyScale;
                Vector3 p = mParent.position;
                return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
            }
        }
    }
}
