// Stand-in for the Unity engine's rendering, UI and event types. Nothing is drawn here: renderers,
// materials and UI parts only keep what they were asked, and Graphics.DrawMesh records its calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() { }
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var p in source.props) props[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string property) { return props.TryGetValue(property, out object v) ? (Color)v : Color.white; }
        public void SetColor(string property, Color value) { props[property] = value; }
        public float GetFloat(string property) { return props.TryGetValue(property, out object v) ? (float)v : 0f; }
        public void SetFloat(string property, float value) { props[property] = value; }

        /// <summary>Not engine API: the properties set on it, for the Player to show.</summary>
        public IEnumerable<KeyValuePair<string, object>> properties { get { return props; } }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }
        public Vector4 GetVector(string name) { return values.TryGetValue(name, out object v) ? (Vector4)v : Vector4.zero; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;
        [NonSerialized] readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        /// <summary>Reading them gives this renderer its own copies, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                }
                return (Material[])sharedMaterials.Clone();
            }
            set
            {
                instanced = true;
                sharedMaterials = (Material[])value.Clone();
            }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            foreach (var v in block.values) dest.values[v.Key] = v.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        [NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out float w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
    }

    public sealed class Mesh : Object { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class Sprite : Object { }

    public static class Graphics
    {
        /// <summary>Not engine API: one entry per DrawMesh call of this frame, with a copy of its properties and where it drew.</summary>
        public static readonly List<(Material material, MaterialPropertyBlock properties, Vector3 position)> calls = new List<(Material, MaterialPropertyBlock, Vector3)>();

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties, Rendering.ShadowCastingMode castShadows, bool receiveShadows)
        {
            var copy = new MaterialPropertyBlock();
            if (properties != null) foreach (var v in properties.values) copy.values[v.Key] = v.Value;
            calls.Add((material, copy, matrix.MultiplyPoint3x4(Vector3.zero)));
        }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed: " + message); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// This stub sets color at once and ignores the duration and both flags. Unity instead
        /// fades the canvas renderer's colour over the duration and leaves color unchanged.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : EventSystems.UIBehaviour
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class Slider : EventSystems.UIBehaviour
    {
        public float minValue, maxValue = 1f;
        float _value;
        /// <summary>
        /// This stub's setter only clamps to the range. In Unity, setting the value also raises
        /// onValueChanged and updates the handle, and changing minValue or maxValue clamps the
        /// current value again; here a changed range leaves the stored value as it was.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp(value, minValue, maxValue); } }
    }
}
