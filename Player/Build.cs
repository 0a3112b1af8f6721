// Helpers for the placeholder scenes and prefabs that the Player builds in code, with blank art.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates game objects and attaches components to them, so scenes and prefabs can be put together
/// in code. Obj names, parents and places a new object, and every other helper starts from it. Add
/// attaches one component and runs an optional initializer on it before handing it back, so callers
/// can set fields in the same expression. Box, Camera, Text, Label, Button, Particles, PetModel and
/// Volume stack components on an Obj result, and the meshes and materials they make carry only a
/// name. PetFur is one shared instance, so every model made by PetModel and every recolour entry
/// refers to the same material.
/// </summary>
static class Build
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        // Passing false keeps local coordinates, so the position set next is measured from the
        // parent; with no parent it is a world position.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        T c = go.AddComponent<T>();
        // The initializer runs after the component is attached, so it can add further components
        // or children, as PetModel's does.
        init?.Invoke(c);
        return c;
    }

    /// <summary>A solid box: blank mesh, renderer and collider.</summary>
    public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject go = Obj(name, parent, position.x, position.y, position.z);
        // Every box gets its own new mesh and material, named after the box, unlike the shared
        // PetFur.
        Add<MeshFilter>(go).sharedMesh = new Mesh { name = "Cube" };
        Add<MeshRenderer>(go).sharedMaterial = new Material(name + "Mat");
        Add<BoxCollider>(go).size = size;
        return go;
    }

    public static Camera Camera(string name, Transform parent, bool main, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = Obj(name, parent, x, y, z);
        if (main) go.tag = "MainCamera";
        Add<AudioListener>(go);
        return Add<Camera>(go);
    }

    public static Text Text(string name, Transform parent, string text)
    {
        return Add<Text>(Obj(name, parent), t => t.text = text);
    }

    public static SuperTextMesh Label(string name, Transform parent, string text)
    {
        return Add<SuperTextMesh>(Obj(name, parent), t => t.text = text);
    }

    /// <summary>A button with a text label, wired to its handler as a scene would wire it.</summary>
    public static Button Button(string label, Transform parent, Action onClick)
    {
        Button b = Add<Button>(Obj("Button " + label, parent));
        Text("Label", b.transform, label);
        // The lambda adapts the Action to the listener type; a null handler leaves the button with
        // no listener.
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // One sample per millisecond, mono: 2.5 seconds gives 2500 samples at 1000 Hz, so the clip
        // lasts the seconds given, rounded to the millisecond.
        return AudioClip.Create(name, Mathf.RoundToInt(seconds * 1000f), 1, 1000, false);
    }

    public static AnimationCurve Ramp()
    {
        return AnimationCurve.Linear(0f, 0f, 1f, 1f);
    }

    public static ParticleSystem Particles(string name, Transform parent)
    {
        return Add<ParticleSystem>(Obj(name, parent));
    }

    /// <summary>The fur that every model of the pet wears, and that recolouring to ORIGINAL gives back.</summary>
    public static readonly Material PetFur = new Material("PetFur");

    /// <summary>The pet's model with the parts its animator moves.</summary>
    public static TattletailAnimator PetModel(Transform parent)
    {
        GameObject model = Obj("Model", parent);
        return Add<TattletailAnimator>(model, a =>
        {
            a.flesh = Add<SkinnedMeshRenderer>(Obj("Flesh", model.transform), r =>
            {
                r.sharedMaterial = PetFur;
                r.sharedMesh = new Mesh { name = "PetBody" };
            });
            Add<FurShaderControllerV1>(a.flesh.gameObject, f =>
            {
                f.SkinnedMesh = true;
                f.Layers = 8;
                f.Length = 0.02f;
                f.CutOff = 0.3f;
                f.BaseTextureCutoff = 0.5f;
                f.SelfShadow = 1f;
                f.WindStrength = 0.1f;
                f.WindPulse = 0.5f;
                f.WindSpeed = 2f;
                f.GravityStrength = -0.2f;
            });
            // Ears, eyes and eyelids are empty objects directly under the model; the animator only
            // gets their transforms.
            a.earLeft = Obj("EarLeft", model.transform).transform;
            a.earRight = Obj("EarRight", model.transform).transform;
            a.eyeLeft = Obj("EyeLeft", model.transform).transform;
            a.eyeRight = Obj("EyeRight", model.transform).transform;
            a.eyelidLeft = Obj("EyelidLeft", model.transform).transform;
            a.eyelidRight = Obj("EyelidRight", model.transform).transform;
            a.mouthOpenCurve = Ramp();
            a.eyelidCurve = Ramp();
        });
    }

    /// <summary>A volume that the player walks into.</summary>
    public static Trigger Volume(string name, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject go = Obj(name, parent, position.x, position.y, position.z);
        Add<BoxCollider>(go).size = size;
        return Add<Trigger>(go);
    }
}
