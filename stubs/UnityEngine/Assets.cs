// Stand-in for the Unity engine: assets (Sprite, Texture2D, Material, AudioClip, AnimationCurve) and renderers, camera, particles, audio; they keep state, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>Size in units is the rect's size over pixels per unit, centred by the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Material : Object
    {
        public Texture2D mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        public Material() { }
        /// <summary>
        /// The shader argument is ignored in this stub, unlike Unity, where the new material uses
        /// that shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { objName = source.objName; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { objName = name };
    }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        /// <summary>Straight lines between keys (sorted by time); the end values outside them.</summary>
        public float Evaluate(float time)
        {
            // Unity interpolates between keys along each keyframe's tangents, so where tangents
            // curve, Unity's values differ from these straight lines.
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [SerializeField] Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] p) { for (int i = 0; i < p.Length && i < positions.Length; i++) positions[i] = p[i]; }
    }

    public class Camera : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        /// <summary>Every clip started, for whoever wants to hear what was played.</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();
        /// <summary>The clip any source started last.</summary>
        public static AudioClip lastPlayed;
        [NonSerialized] float until = -1;
        /// <summary>True from a play until Stop, or until the clip's length has passed when it has one.</summary>
        public bool isPlaying => until >= 0 && Time.time < until;
        void Begin(AudioClip c) { played.Add(c); lastPlayed = c; until = c != null && c.length > 0 && !loop ? Time.time + c.length : float.MaxValue; }
        public void Play() => Begin(clip);
        public void PlayOneShot(AudioClip c) => Begin(c);
        /// <summary>
        /// volumeScale is ignored in this stub, unlike Unity, which scales the one shot's volume by
        /// it.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) => Begin(c);
        public void Stop() => until = -1;
    }
}
