// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): only what the game's scripts call, written for this
// project. Objects live in Engine's scene; Engine plays their magic methods.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only this conversion treats a destroyed object as missing, because == is not overloaded
        /// here: a destroyed object compared with null gives false, unlike Unity, where it equals
        /// null.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject copy = Engine.Copy(original as GameObject, parent);
            copy.transform.position = position;
            return copy as T;
        }

        public static void Destroy(Object o, float t = 0)
        {
            Engine.DestroyAt(o, Time.time + t);
        }

        public static void DestroyImmediate(Object o)
        {
            Engine.DestroyNow(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component).gameObject;
            g.kept = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;
        public Transform transform { get; internal set; }

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Engine.Attach(this, c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
            {
                // The name is compared whole, so a path with slashes never matches, unlike Unity,
                // where GameObject.Find also accepts a path through the hierarchy.
                if (g.name == name && g.activeInHierarchy) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CopyFor(GameObject g)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = g;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Run(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // The world position is the sum of the local positions up the parent chain, with each
            // parent's rotation and localScale ignored, unlike Unity's Transform, which applies
            // them.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform Find(string name)
        {
            // Only direct children whose name matches exactly are found, unlike Unity, which also
            // follows a path with slashes down the hierarchy.
            foreach (Transform t in children)
            {
                if (t.gameObject.name == name) return t;
            }
            return null;
        }

        public void Translate(Vector3 by)
        {
            position = position + by;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        internal Transform CopyTree(GameObject g)
        {
            Transform t = (Transform)CopyFor(g);
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    // A UI object's position is in screen pixels, at its pivot (0..1 across its size).
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        // bottom left, top left, top right, bottom right
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position;
            Rect r = rect;
            corners[0] = p + new Vector3(r.x, r.y, 0);
            corners[1] = p + new Vector3(r.x, r.y + r.height, 0);
            corners[2] = p + new Vector3(r.x + r.width, r.y + r.height, 0);
            corners[3] = p + new Vector3(r.x + r.width, r.y, 0);
        }

        internal bool Holds(Vector2 point)
        {
            Vector3[] c = new Vector3[4];
            GetWorldCorners(c);
            return point.x >= c[0].x && point.x <= c[2].x && point.y >= c[0].y && point.y <= c[2].y;
        }
    }
}
