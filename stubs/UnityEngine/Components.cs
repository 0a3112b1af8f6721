// Stand-in for the Unity engine's built-in components: physics (colliders, raycasts, trigger
// volumes, rigidbodies), the camera's projection, audio sources that play for their clip's length,
// and plain rendering and animation parts that only keep what they were asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Carryable", "Trigger" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>World box around the collider.</summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        internal virtual bool Cast(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.MaxValue;
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }

        internal override bool Cast(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float half = (a == 0 ? size.x : a == 1 ? size.y : size.z) * 0.5f;
                if (Mathf.Abs(da) < 1E-09f)
                {
                    if (oa < -half || oa > half) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (-half - oa) / da, t2 = (half - oa) / da;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            // An origin inside the box gives near below 0, so the box counts as hit at distance 0,
            // while Unity's raycasts do not detect a collider the ray starts inside.
            distance = near >= 0f ? near : 0f;
            return near <= far && far >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            min = c - Vector3.one * WorldRadius;
            max = c + Vector3.one * WorldRadius;
        }

        internal override bool Cast(Ray ray, out float distance)
        {
            Vector3 oc = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - WorldRadius * WorldRadius;
            float disc = b * b - c;
            distance = 0f;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            // From inside the sphere the exit point is used, so the sphere is hit at its far side,
            // where Unity would not detect it at all.
            if (t < 0f) t = -b + Mathf.Sqrt(disc);
            distance = Mathf.Max(t, 0f);
            return t >= 0f;
        }
    }

    /// <summary>Moves by its velocity each physics step unless kinematic; no gravity or contacts.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }

    public class Joint : Component { }

    public class FixedJoint : Joint
    {
        public Rigidbody connectedBody;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (GameObject go in EngineLoop.Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            foreach (Collider c in Live())
            {
                // Trigger colliders are always skipped here, unlike Unity, where raycasts hit
                // triggers by default because Physics.queriesHitTriggers starts true.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Cast(ray, out float d) && d <= best)
                {
                    best = d;
                    hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hit.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end), layerMask);
        }

        static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; !(t is null); t = t.parent)
                if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody r) return r;
            return null;
        }

        /// <summary>
        /// Sends OnTriggerEnter when a collider with a rigidbody comes into a trigger volume, to both
        /// sides and to the rigidbody's object.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>())
                if (!r.isKinematic) r.position += r.velocity * Time.fixedDeltaTime;
            List<Collider> live = Live();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in live)
            {
                if (!trigger.isTrigger) continue;
                trigger.Bounds(out Vector3 tmin, out Vector3 tmax);
                foreach (Collider other in live)
                {
                    if (other == trigger || other.transform.root == trigger.transform.root) continue;
                    Rigidbody body = Body(other) ?? Body(trigger);
                    if (body == null) continue;
                    other.Bounds(out Vector3 omin, out Vector3 omax);
                    // Overlap is tested on world-aligned bounding boxes, so a rotated box or a
                    // sphere can fire a trigger here while its real shape is still apart, unlike
                    // Unity, which tests the actual shapes.
                    if (omin.x > tmax.x || omax.x < tmin.x || omin.y > tmax.y || omax.y < tmin.y || omin.z > tmax.z || omax.z < tmin.z) continue;
                    var pair = new KeyValuePair<Collider, Collider>(trigger, other);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    if (other.isTrigger && touching.Contains(new KeyValuePair<Collider, Collider>(other, trigger))) continue;
                    // Only OnTriggerEnter is sent here; Unity also sends OnTriggerStay while the
                    // pair overlaps, OnTriggerExit when it separates, and collision messages for
                    // solid contacts.
                    SendTrigger(trigger.gameObject, other);
                    SendTrigger(other.gameObject, trigger);
                    if (body.gameObject != other.gameObject && body.gameObject != trigger.gameObject) SendTrigger(body.gameObject, trigger);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendTrigger(GameObject go, Collider other)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour m && m.awoken && !m.destroyed && go.activeInHierarchy) EngineLoop.Send(m, "OnTriggerEnter", other);
        }

        internal static void Reset() { touching.Clear(); }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public float nearClipPlane = 0.3f;

        static readonly List<Camera> live = new List<Camera>();

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in live)
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        internal override void OnLive(bool on)
        {
            if (on) live.Add(this);
            else live.Remove(this);
        }

        float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(d.z) < 1E-06f ? 1E-06f : d.z;
            return new Vector3(0.5f + 0.5f * d.x / (z * TanHalf * aspect), 0.5f + 0.5f * d.y / (z * TanHalf), d.z);
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            var dir = new Vector3((p.x - 0.5f) * 2f * TanHalf * aspect, (p.y - 0.5f) * 2f * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool bypassEffects;
        public float spatialBlend;
        public float maxDistance = 500f;
        [NonSerialized] bool playing;
        [NonSerialized] float delay;

        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }

        /// <summary>Ends after the clip's length at its pitch unless looping; true while a delayed start waits.</summary>
        public bool isPlaying { get { return playing; } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float seconds)
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            delay = seconds;
            time = 0f;
        }

        public void Stop() { playing = false; }

        internal override void OnLive(bool on)
        {
            if (!on) Stop();
            else if (playOnAwake) Play();
        }

        internal void Tick(float dt)
        {
            if (!playing) return;
            if (delay > 0f)
            {
                delay -= dt;
                return;
            }
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop) time %= Mathf.Max(clip.length, 1E-03f);
            else playing = false;
        }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public enum LightType { Spot, Directional, Point, Area }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public Color color = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The state last asked for; nothing is animated here.</summary>
        public string currentState;
        public void Play(string stateName) { currentState = stateName; }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public sealed class Animation : Behaviour
    {
        readonly List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        public bool playAutomatically = true;
        public bool animatePhysics;

        /// <summary>The clip playing now, or null; nothing is animated here.</summary>
        public string playing;

        public void AddClip(AnimationClip clip, string newName) { clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip)); }
        public int GetClipCount() { return clips.Count; }

        public bool Play(string animation)
        {
            foreach (var c in clips)
                if (c.Key == animation)
                {
                    playing = animation;
                    return true;
                }
            return false;
        }

        public void Stop() { playing = null; }
        /// <summary>
        /// Rewind has an empty body here; Unity's sets the named animation back to its start.
        /// </summary>
        public void Rewind(string animation) { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys and held flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }
}
