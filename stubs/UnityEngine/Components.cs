// Stand-in for the game engine, not the engine: no drawing, no sound, no real physics. Cameras, clips
// (Animation, Animator), audio and particle state, renderers and materials, text, UI, and 2D boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    /// <summary>A clip: how long it runs, the messages sent when it ends, the objects it turns active.</summary>
    internal class Clip
    {
        public float length;
        public string[] events;
        public GameObject[] turnsOn;
    }

    /// <summary>Plays one clip at a time; a clip already playing is not rewound.</summary>
    public abstract class ClipPlayer : Behaviour, ITick
    {
        Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        string playing;
        float time;

        public void AddClip(string name, float length, string[] events, params GameObject[] turnsOn) =>
            clips[name] = new Clip { length = length, events = events, turnsOn = turnsOn };

        public void Play(string name)
        {
            if (playing == name) return;
            Host.clips.Add(name);
            playing = name;
            time = 0;
            if (clips.TryGetValue(name, out var clip))
                foreach (var g in clip.turnsOn) g.SetActive(true);
        }

        void ITick.Tick()
        {
            if (playing == null || !clips.TryGetValue(playing, out var clip) || (time += Time.deltaTime) < clip.length) return;
            playing = null;
            foreach (var message in clip.events)
                foreach (var b in GetComponents<MonoBehaviour>()) Host.Send(b, message);
        }

        protected void Restart(string name)
        {
            playing = null;
            Play(name);
        }
    }

    public class Animation : ClipPlayer
    {
    }

    public class Animator : ClipPlayer
    {
        public void Play(string stateName, int layer, float normalizedTime) => Restart(stateName);
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>A non-looping system stops by itself after its duration.</summary>
    public class ParticleSystem : Component, ITick
    {
        public bool loop = true;
        public float duration = 1, playbackSpeed = 1;
        float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!isPlaying) time = 0;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;

        void ITick.Tick()
        {
            if (isPlaying && !loop && (time += Time.deltaTime * playbackSpeed) >= duration) isPlaying = false;
        }
    }

    public class Material
    {
        readonly Dictionary<string, float> floats;
        public Material() => floats = new Dictionary<string, float>();
        public Material(Material source) => floats = new Dictionary<string, float>(source.floats);
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite
    {
        public Bounds bounds;
    }

    /// <summary>Each renderer has its own material, so clones do not share one.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset, size = new Vector2(1, 1);
    }

    public static class Physics2D
    {
        /// <summary>The first box on an active object of a layer in the mask that the circle touches, else null.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Host.objects.Where(g => !g.prefab && g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.GetComponents<BoxCollider2D>()).FirstOrDefault(b => b.enabled && Touches(b, point, radius));

        static bool Touches(BoxCollider2D box, Vector2 p, float radius)
        {
            Vector3 c = box.transform.position;
            float dx = Math.Max(Math.Abs(p.x - c.x - box.offset.x) - box.size.x / 2, 0);
            float dy = Math.Max(Math.Abs(p.y - c.y - box.offset.y) - box.size.y / 2, 0);
            return dx * dx + dy * dy <= radius * radius;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
