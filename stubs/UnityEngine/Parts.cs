// Stand-in for Unity's engine parts the scripts call: Time, Input, Physics with sphere and upright capsule
// colliders, CharacterController, NavMeshAgent, Animator with clip events, Camera, audio, lights and renderers.
// Plain code written from the scripts' calls, not Unity's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, W, A, S, D, Space, R, F, V, Alpha1, Alpha2, Alpha3, Alpha4, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] touchList = new Touch[0];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static int touchCount => touchList.Length;
        public static Touch[] touches => touchList;
    }

    /// <summary>A sphere of radius around its transform's position; its size follows its world scale.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
        public bool enabled = true;
        internal float Scale => Math.Abs(transform.LossyScale.x);
        internal float Radius => radius * Scale;
        /// <summary>The upright axis the shape is round about, in world space, low end first: a point for a sphere.</summary>
        internal virtual (Vector3, Vector3) Axis => (transform.position, transform.position);
    }

    /// <summary>An upright capsule: height and radius around center.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float height = 2f;
        internal override (Vector3, Vector3) Axis
        {
            get
            {
                Vector3 c = transform.position + center * Scale, half = Vector3.up * Math.Max(0f, height * Scale / 2f - Radius);
                return (c - half, c + half);
            }
        }
    }

    /// <summary>An upright capsule, as Unity's (center, height, radius).</summary>
    public class CharacterController : CapsuleCollider
    {
        public bool isGrounded { get; private set; }
        /// <summary>Moves by motion; the ground (y = 0) stops it and sets isGrounded.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (p.y < 0f) p.y = 0f;
            transform.position = p;
        }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Live() => Engine.objects.Where(o => !o.isAsset && o.activeInHierarchy)
            .SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t0 = Entry(c, origin, d);
                if (t0 < 0 || t0 > maxDistance || t0 >= best) continue;
                best = t0;
                hit = new RaycastHit { collider = c, distance = t0, point = origin + d * t0 };
            }
            return hit.collider != null;
        }

        /// <summary>How far along the ray (d of length 1) it enters the collider; -1 where it misses it or starts inside.</summary>
        static float Entry(Collider c, Vector3 o, Vector3 d)
        {
            var (low, high) = c.Axis;
            float r = c.Radius, best = -1;
            if ((o - new Vector3(low.x, Math.Clamp(o.y, low.y, high.y), low.z)).magnitude <= r) return -1;
            foreach (var end in new[] { low, high })
            {
                Vector3 oe = end - o;
                float t = Vector3.Dot(oe, d), h = r * r - (Vector3.Dot(oe, oe) - t * t);
                if (h >= 0) best = Nearer(best, t - (float)Math.Sqrt(h));
            }
            // the upright side, met in the ground plane
            float ox = o.x - low.x, oz = o.z - low.z, a = d.x * d.x + d.z * d.z, b = ox * d.x + oz * d.z, k = b * b - a * (ox * ox + oz * oz - r * r);
            if (a > 0 && k >= 0)
            {
                float t = (-b - (float)Math.Sqrt(k)) / a, y = o.y + d.y * t;
                if (y >= low.y && y <= high.y) best = Nearer(best, t);
            }
            return best;
        }
        static float Nearer(float best, float t) => t >= 0 && (best < 0 || t < best) ? t : best;

        static bool Touching(Collider a, Collider b)
        {
            var (al, ah) = a.Axis;
            var (bl, bh) = b.Axis;
            float dx = al.x - bl.x, dz = al.z - bl.z, gap = Math.Max(0f, Math.Max(al.y, bl.y) - Math.Min(ah.y, bh.y)), r = a.Radius + b.Radius;
            return dx * dx + dz * dz + gap * gap <= r * r;
        }

        static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
        /// <summary>
        /// Sends OnTriggerEnter and OnTriggerExit to both objects when a trigger starts or stops touching
        /// another collider. Two triggers send each other nothing, as in Unity where neither has a Rigidbody.
        /// </summary>
        internal static void Triggers()
        {
            var all = Live().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(c => c.isTrigger))
                foreach (var b in all)
                {
                    if (a == b || b.isTrigger || a.transform.root == b.transform.root) continue;
                    if (Touching(a, b)) now.Add((a, b));
                }
            foreach (var p in now.Where(p => !overlapping.Contains(p)).ToList()) Send(p, "OnTriggerEnter");
            foreach (var p in overlapping.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToList()) Send(p, "OnTriggerExit");
            overlapping = now;
        }
        static void Send((Collider a, Collider b) p, string message)
        {
            foreach (var s in p.a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (s.Active) Engine.Call(s, message, p.b);
            foreach (var s in p.b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (s.Active) Engine.Call(s, message, p.a);
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "WeaponCamera", "PlayerOb", "RecongnintionCollider", "MeleeAttackCollider", "TeamA", "TeamB", "TeamNone" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    /// <summary>An animation clip a bool parameter plays: its length and its events (time, method, int).</summary>
    public class AnimationClipData
    {
        public float length;
        public List<(float time, string function, int value)> events = new List<(float, string, int)>();
    }

    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>Clips by the bool parameter that plays them.</summary>
        public Dictionary<string, AnimationClipData> clips = new Dictionary<string, AnimationClipData>();
        Dictionary<string, float> clipTime = new Dictionary<string, float>();

        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;

        /// <summary>While a clip's bool is true the clip plays and sends its events to this object.</summary>
        internal override void EngineUpdate()
        {
            foreach (var pair in clips.ToList())
            {
                if (!GetBool(pair.Key) || pair.Value.length <= 0) { clipTime[pair.Key] = 0; continue; }
                float from = clipTime.TryGetValue(pair.Key, out var t) ? t : 0, to = from + Time.deltaTime;
                foreach (var e in pair.Value.events.Where(e => e.time > from && e.time <= to).ToList())
                {
                    if (!GetBool(pair.Key)) break;
                    gameObject.SendMessage(e.function, e.value);
                }
                clipTime[pair.Key] = to >= pair.Value.length ? 0 : to;
            }
        }

        internal override void CopyFrom(Component source, Func<object, object> map)
        {
            var s = (Animator)source;
            enabled = s.enabled; cullingMode = s.cullingMode;
            parameters = new Dictionary<string, object>(s.parameters);
            clips = new Dictionary<string, AnimationClipData>(s.clips);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = ~0;
        /// <summary>As for NGUI's orthographic UI camera: one unit a pixel, the screen's centre on the camera, looking along +z.</summary>
        public Ray ScreenPointToRay(Vector2 p) => new Ray(transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0f), Vector3.forward);
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Light : Behaviour { public float intensity = 1f; }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
        public static float reflectionIntensity = 1f;
    }

    public class MaterialPropertyBlock
    {
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color c) => values[name] = c;
        public void SetFloat(string name, float f) => values[name] = f;
    }

    public class SkinnedMeshRenderer : Component
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        /// <summary>Keeps a copy of the block, so a colour can be read back.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock b) { block = new MaterialPropertyBlock(); foreach (var p in b.values) block.values[p.Key] = p.Value; }
        public void GetPropertyBlock(MaterialPropertyBlock b) { b.values.Clear(); foreach (var p in block.values) b.values[p.Key] = p.Value; }
    }

    public class Sprite : Object { }
    public class SpriteRenderer : Component { public Sprite sprite; }
}

namespace UnityEngine.AI
{
    /// <summary>While enabled, moves its transform straight toward destination at speed each frame.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 target;
        bool hasDestination;
        public Vector3 destination { get => target; set { target = value; hasDestination = true; } }
        internal override void EngineUpdate()
        {
            if (!hasDestination) return;
            Vector3 flat = new Vector3(target.x, transform.position.y, target.z);
            transform.position = Vector3.MoveTowards(transform.position, flat, speed * Time.deltaTime);
        }
    }
}
