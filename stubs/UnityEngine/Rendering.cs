// Stand-in for Unity's rendering side (Camera, SpriteRenderer, Material, Shader, Texture2D,
// Sprite, LineRenderer, TextAsset) and its Animator: nothing is drawn; each keeps the state the
// scripts read back. Written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
}

namespace UnityEngine
{
    // Orthographic, looking down on the xy plane from its own position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && g.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float WorldWidth { get { return orthographicSize * 2 * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * WorldWidth, c.y + (p.y / Screen.height - 0.5f) * orthographicSize * 2, 0);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / WorldWidth + 0.5f, (p.y - c.y) / (orthographicSize * 2) + 0.5f, p.z - c.z);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public float GetFloat(string property)
        {
            floats.TryGetValue(property, out float value);
            return value;
        }

        public void SetFloat(string property, float value)
        {
            floats[property] = value;
        }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    // A blank texture of a size.
    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    // Its size, in world units, is the sprite's, which the host gives.
    public class SpriteRenderer : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public bool flipX;
        public Material material;
        public Color color = new Color(1, 1, 1, 1);

        public Bounds bounds
        {
            get { return new Bounds(transform.position, new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, 0)); }
        }
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[2];
        public Material material;
        public Color startColor;
        public Color endColor;
        public float startWidth;
        public float endWidth;

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;

        // "base.x": x on the layer named base, the only layer here.
        public bool IsName(string state)
        {
            return state == name || state == "base." + name;
        }
    }

    // The host gives the controller: the looping state for each value of the int parameter
    // "state". A trigger plays a one-shot state of its own name for one clip, then the looping
    // state comes back. Every clip lasts a second; speed scales the time.
    public class Animator : Behaviour
    {
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<int, string> States = new Dictionary<int, string>();
        public float speed = 1;
        string oneShot;
        float time;

        public void SetTrigger(string name)
        {
            oneShot = name;
            time = 0;
        }

        public void SetInteger(string name, int value)
        {
            string before = Looping();
            ints[name] = value;
            if (oneShot == null && Looping() != before) time = 0;
        }

        public int GetInteger(string name)
        {
            ints.TryGetValue(name, out int value);
            return value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bools.TryGetValue(name, out bool value);
            return value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { name = oneShot ?? Looping(), normalizedTime = time };
        }

        string Looping()
        {
            States.TryGetValue(GetInteger("state"), out string state);
            return state ?? "";
        }

        void Update()
        {
            time += Time.deltaTime * speed;
            if (oneShot != null && time >= 1)
            {
                oneShot = null;
                time = 0;
            }
        }
    }
}
