// Stand-in for Unity's player loop and its static services (Time, Input, Screen, Cursor,
// Application, Debug, Resources). Engine is the host's side: it holds the scene, plays a frame
// (pointer and mouse events, Start, Update, coroutines, delayed destroys), presses the mouse
// buttons and clears the scene as a scene load does. Written for this project, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Behaviour> behaviours = new List<Behaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<Object, float> toDestroy = new Dictionary<Object, float>();
        static HashSet<Behaviour> pointerInside = new HashSet<Behaviour>();
        static HashSet<GameObject> mouseInside = new HashSet<GameObject>();
        static Dictionary<string, MethodInfo> magic = new Dictionary<string, MethodInfo>();

        public static bool Quitting;

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        internal static void Attach(GameObject g, Component c)
        {
            c.gameObject = g;
            g.components.Add(c);
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                // Awake runs here even on an inactive object; Unity waits until the GameObject is
                // active.
                Send(b, "Awake");
            }
        }

        // Unity finds a magic method also when it is private or declared in a base class.
        static MethodInfo Magic(Type type, string method)
        {
            string key = type.FullName + "." + method;
            if (!magic.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                magic[key] = found;
            }
            return found;
        }

        // As Unity does, an exception in a script is logged and the game goes on.
        static void Send(Behaviour b, string method)
        {
            MethodInfo m = Magic(b.GetType(), method);
            if (m == null) return;
            try
            {
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        static bool Live(Behaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy && objects.Contains(b.gameObject);
        }

        public static void Frame()
        {
            // Every frame lasts exactly 1/30 s; Unity's deltaTime follows real frame time.
            Time.deltaTime = 1f / 30f;
            Time.time += Time.deltaTime;
            Pointer();
            Behaviour[] now = behaviours.ToArray();
            foreach (Behaviour b in now)
            {
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (Behaviour b in now)
            {
                if (b.started && Live(b)) Send(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                // A coroutine stops only when its owner's object leaves the scene; Unity also
                // stops it when the object is deactivated.
                if (!objects.Contains(c.owner.gameObject)) coroutines.Remove(c);
                else if (Time.time >= c.resumeAt) Step(c);
            }
            foreach (KeyValuePair<Object, float> d in new List<KeyValuePair<Object, float>>(toDestroy))
            {
                if (Time.time >= d.Value) DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        public static void Play(float seconds)
        {
            for (float t = 0; t < seconds && !Quitting; t += 1f / 30f) Frame();
        }

        // Exits go before enters, as the pointer leaves one object for another.
        static void Pointer()
        {
            Vector2 mouse = Input.mousePosition;
            // Pointer enter and exit go to every live behaviour whose rect holds the mouse, with
            // no EventSystem or raycast; Unity routes them through an EventSystem raycast.
            List<Behaviour> over = behaviours.FindAll(b => Live(b) && b.transform is RectTransform r && r.Holds(mouse));
            foreach (Behaviour b in new List<Behaviour>(pointerInside))
            {
                if (!over.Contains(b) && pointerInside.Remove(b) && b is IPointerExitHandler exit) exit.OnPointerExit(new PointerEventData());
            }
            foreach (Behaviour b in over)
            {
                if (pointerInside.Add(b) && b is IPointerEnterHandler enter) enter.OnPointerEnter(new PointerEventData());
            }
            if (Camera.main == null) return;
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            List<GameObject> under = objects.FindAll(g => g.activeInHierarchy && g.GetComponent<SpriteRenderer>() != null && g.GetComponent<SpriteRenderer>().bounds.Contains(world));
            foreach (GameObject g in new List<GameObject>(mouseInside))
            {
                if (!under.Contains(g) && mouseInside.Remove(g)) SendAll(g, "OnMouseExit");
            }
            foreach (GameObject g in under)
            {
                if (mouseInside.Add(g)) SendAll(g, "OnMouseEnter");
                // OnMouseUp goes to every sprite under the mouse on release, hit-tested by
                // renderer bounds. Unity needs a collider and sends it to the object pressed on,
                // wherever the button is released.
                if (Input.GetMouseButtonUp(0)) SendAll(g, "OnMouseUp");
            }
        }

        static void SendAll(GameObject g, string method)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour b && b.enabled) Send(b, method);
            }
        }

        // True over an active UI graphic: a text or an image.
        internal static bool OverGraphic()
        {
            foreach (Behaviour b in behaviours)
            {
                if (b is UI.Graphic && Live(b) && ((RectTransform)b.transform).Holds(Input.mousePosition)) return true;
            }
            return false;
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            // Any yield other than WaitForSeconds resumes next frame. A yielded coroutine is not
            // waited for, as Unity would wait for it.
            c.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            Transform t = original.transform.CopyTree(copy);
            copy.components[0] = t;
            copy.transform = t;
            copy.active = original.active;
            t.parent = parent;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component made = c.CopyFor(copy);
                if (made is Behaviour b) b.started = false;
                // Each copied component's Awake runs as it is attached, before the children are
                // copied; Unity runs Awake once the whole copy exists.
                Attach(copy, made);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, t).name = child.gameObject.name;
            }
            return copy;
        }

        internal static void DestroyAt(Object o, float time)
        {
            toDestroy[o] = time;
        }

        internal static void DestroyNow(Object o)
        {
            toDestroy.Remove(o);
            o.destroyed = true;
            if (o is GameObject g)
            {
                objects.Remove(g);
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (g.transform.parent != null) g.transform.parent = null;
            }
        }

        // A scene load: everything goes but what DontDestroyOnLoad kept.
        public static void ClearScene()
        {
            objects.RemoveAll(g => !Kept(g));
            behaviours.RemoveAll(b => !objects.Contains(b.gameObject));
            coroutines.Clear();
            toDestroy.Clear();
            pointerInside.Clear();
            mouseInside.Clear();
            Quitting = false;
        }

        static bool Kept(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                if (t.gameObject.kept) return true;
            }
            return false;
        }

        // Takes a GameObject out of the scene, as an asset such as a prefab.
        internal static void MakeAsset(GameObject g)
        {
            objects.Remove(g);
            foreach (Transform child in g.transform.children) MakeAsset(child.gameObject);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Input
    {
        static bool[] held = new bool[3];
        static bool[] down = new bool[3];
        static bool[] up = new bool[3];

        /// <summary>
        /// Settable by the host here; read-only in Unity.
        /// </summary>
        public static Vector3 mousePosition;

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        public static void Press(int button)
        {
            held[button] = true;
            down[button] = true;
        }

        public static void Release(int button)
        {
            held[button] = false;
            up[button] = true;
        }

        internal static void EndFrame()
        {
            down = new bool[3];
            up = new bool[3];
        }
    }

    public static class Screen
    {
        public static int width = 1000;
        public static int height = 800;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        // What the host shows as the cursor: null is the system's own.
        public static Texture2D texture;

        /// <summary>
        /// Hotspot and mode are ignored; Unity uses them.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode)
        {
            Cursor.texture = texture;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The host puts an asset under a path; a GameObject leaves the scene as a prefab does.
        public static void Put(string path, Object asset)
        {
            if (asset is GameObject g) Engine.MakeAsset(g);
            assets[path] = asset;
        }

        public static Object Load(string path)
        {
            assets.TryGetValue(path, out Object found);
            return found;
        }

        public static Object Load(string path, Type type)
        {
            Object found = Load(path);
            return type.IsInstanceOfType(found) ? found : null;
        }
    }
}
