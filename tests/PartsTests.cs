/*
 * Checks several small parts. The recolor console command and the RecolorManager matching rules
 * come first, then the fur controller's per-layer shell drawing and the two springs' pull and
 * damping. Last come the transform, layer, child-shuffle and spawn-orientation helpers and the
 * console time scale. Some tests load level one to use its scene objects, while others build bare
 * objects of their own.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests : TestWorld
{
    [Fact]
    public void RecolorFromTheConsoleTurnsThePetAndItsFurToTheStoredColourThenToAnotherThenBackAndRefusesWhatDoesNotExist()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        GameObject pet = GameObject.Find("Friend");
        Renderer flesh = pet.GetComponentInChildren<SkinnedMeshRenderer>();
        FurShaderControllerV1 fur = pet.GetComponentInChildren<FurShaderControllerV1>();
        // The pet's own material is kept so that ORIGINAL can later be checked to bring back this
        // exact object.
        Material own = flesh.sharedMaterial;
        Console("recolor Friend STORED_COLOR");
        // STORED_COLOR resolves to the colour stored for this level, here yellow. Body and fur
        // then share one material object.
        Assert.Equal("PetFurYellow", flesh.sharedMaterial.name);
        Assert.Same(flesh.sharedMaterial, fur.FurMaterial);
        // Lower-case "teal" is accepted as a colour name when typed into the console.
        Do("press BackQuote+Equals", "press Tab", "type recolor Friend teal");
        Assert.Equal("PetFurTeal", fur.FurMaterial.name);
        Assert.Same(flesh.sharedMaterial, fur.FurMaterial);
        // An unknown colour, a number, an unknown object and a missing colour are each refused
        // with the same message. None of them changes the teal fur.
        foreach (string bad in new[] { "recolor Friend PINK", "recolor Friend 7", "recolor Nobody TEAL", "recolor Friend" })
        {
            Do("type help", "type " + bad);
            Assert.True(OnScreen("Bad arguments for recolor"), bad);
        }
        Assert.Equal("PetFurTeal", fur.FurMaterial.name);
        // ORIGINAL puts back the very material objects held at the start, not copies of them.
        Console("recolor Friend ORIGINAL");
        Assert.Same(own, flesh.sharedMaterial);
        Assert.Same(own, fur.FurMaterial);
    }

    [Fact]
    public void RecolorMatchesOwnMaterialsAndNamesNameFirstKeepsTheRestAndRejectsAColourWithoutEntries()
    {
        var toy = new GameObject("Toy");
        MeshRenderer body = toy.AddComponent<MeshRenderer>();
        body.sharedMaterials = new[] { new Material("Plastic"), new Material("Sticker"), new Material("ToyEyes") };
        // The body's material instances are read back here, so the entries below key on the exact
        // objects the renderer holds.
        Material[] own = body.materials;
        MeshRenderer bolt = new GameObject("Bolt").AddComponent<MeshRenderer>();
        bolt.transform.SetParent(toy.transform);
        bolt.sharedMaterial = new Material("Metal");
        Material plastic = new Material("TealPlastic"), eyes = new Material("TealEyes");

        var go = new GameObject("Recolor");
        // The object stays inactive while the manager is added, so the manager starts only after
        // its entries are filled and the object is activated.
        go.SetActive(false);
        RecolorManager recolor = go.AddComponent<RecolorManager>();
        recolor.storedColor = RecolorType.TEAL;
        recolor.recolorInfo.Add(new RecolorData { colorType = RecolorType.TEAL, originalMaterial = own[0], originalString = "Shiny", newMaterial = plastic });
        // Two TEAL entries match slots 0 and 2 by material, and the next one matches the ToyEyes
        // slot by name. The result for slot 2 is the eyes material, so a name match takes
        // precedence over a material match. Sticker matches nothing and keeps its own material.
        recolor.recolorInfo.Add(new RecolorData { colorType = RecolorType.TEAL, originalMaterial = own[2], originalString = "Glitter", newMaterial = plastic });
        recolor.recolorInfo.Add(new RecolorData { colorType = RecolorType.TEAL, originalMaterial = new Material("Unused"), originalString = "Eyes", newMaterial = eyes });
        Material steel = new Material("Steel");
        recolor.recolorInfo.Add(new RecolorData { colorType = RecolorType.ORIGINAL, originalMaterial = new Material("Unused"), originalString = "Metal", newMaterial = steel });
        go.SetActive(true);
        recolor.RecolorObject(toy, RecolorType.STORED_COLOR);
        Assert.Equal(new[] { plastic, own[1], eyes }, body.sharedMaterials);
        Assert.StartsWith("Metal", bolt.sharedMaterial.name);
        // A name keyed only for another colour is left as it is.
        recolor.RecolorObject(toy, RecolorType.ORIGINAL);
        Assert.Equal(new[] { plastic, own[1], eyes }, body.sharedMaterials);
        // The ORIGINAL pass swaps the bolt to steel by its name. The body has no ORIGINAL entries
        // that match and keeps its teal result.
        Assert.Same(steel, bolt.sharedMaterial);
        // YELLOW has no entries at all, so the colour lookup throws instead of returning unchanged
        // materials.
        Assert.Throws<KeyNotFoundException>(() => recolor.RecolorObject(toy, RecolorType.YELLOW));
    }

    [Fact]
    public void FurDrawsOneShellALayerWithItsLengthCutOffGravityAndWind()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        FurShaderControllerV1 fur = GameObject.Find("Friend").GetComponentInChildren<FurShaderControllerV1>();
        float wind = 0f;
        // Over 120 frames, each frame must draw exactly Layers shells with the fur material at the
        // fur's position.
        for (int frame = 0; frame < 120; frame++)
        {
            Frames(1);
            List<MaterialPropertyBlock> shells = Graphics.calls.Where(c => c.material == fur.FurMaterial && c.position == fur.transform.position).Select(c => c.properties).ToList();
            Assert.Equal(fur.Layers, shells.Count);
            for (int i = 0; i < shells.Count; i++)
            {
                // Shell i gets f = i / Layers, starting at 0 for the innermost shell. With Layers
                // 10 and i 3, f is 0.3: length is 0.3 × Length, cutoff is Lerp(CutOff, 1, 0.3),
                // gravity is 0.3 × GravityStrength, and the wind vector carries 0.3 in w.
                float f = (float)i / fur.Layers;
                Assert.Equal(f, shells[i].GetFloat("_Layer"), 5);
                Assert.Equal(fur.Length * f, shells[i].GetFloat("_FurLength"), 5);
                Assert.Equal(Mathf.Lerp(fur.CutOff, 1f, f), shells[i].GetFloat("_CutOff"), 5);
                Assert.Equal(fur.GravityStrength * f, shells[i].GetFloat("_Gravity"), 5);
                Vector4 w = shells[i].GetVector("_Wind");
                Assert.Equal(f, w.w, 5);
                wind = Mathf.Max(wind, new Vector3(w.x, w.y, w.z).magnitude);
            }
        }
        // The wind's xyz part must move at some point during the 120 frames and never exceed
        // WindStrength.
        Assert.InRange(wind, 0.001f, fur.WindStrength);
        // A negative layer count draws no shells at all.
        fur.Layers = -2;
        Frames(1);
        Assert.DoesNotContain(Graphics.calls, c => c.material == fur.FurMaterial && c.position == fur.transform.position);
    }

    [Fact]
    public void SpringPullsABodyToItsTargetAndDampsAsSet()
    {
        Rigidbody body = new GameObject("Ball").AddComponent<Rigidbody>();
        var spring = new TorvaBexSpring { body = body, springPos = new Vector3(2f, 1f, 0f) };
        // After 120 frames of updates the body sits within 0.01 of the spring's target.
        for (int i = 0; i < 120; i++, Frames(1)) spring.UpdateSpring();
        Assert.True(Vector3.Distance(body.position, spring.springPos) < 0.01f);

        float Peak(float damping, float frequency = 10f)
        {
            var s = new TorvaBexSpringVector3 { TargetValue = Vector3.right, DampingRatio = damping, AngularFrequency = frequency };
            float peak = 0f;
            for (int i = 0; i < 60; i++, Frames(1))
            {
                s.Update();
                peak = Mathf.Max(peak, s.CurrentPos.x);
            }
            return peak;
        }
        // Under-damped at 0.2, the spring overshoots past 1.3. Critically damped at 1, it ends
        // between 0.99 and 1 without overshoot. Over-damped at 3, it only reaches 0.7 to 0.95 in
        // 60 frames. With zero frequency it never moves.
        Assert.True(Peak(0.2f) > 1.3f);
        Assert.InRange(Peak(1f), 0.99f, 1f);
        Assert.InRange(Peak(3f), 0.7f, 0.95f);
        Assert.Equal(0f, Peak(1f, 0f));
    }

    [Fact]
    public void PositionsLayersShuffledChildrenSpawnOrientationAndTimeScale()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        var parent = new GameObject("Parent");
        parent.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        parent.transform.localScale = Vector3.one * 2f;
        var child = new GameObject("Child");
        child.transform.SetParent(parent.transform);
        child.transform.position = new Vector3(1f, 2f, 3f);
        // The parent is rotated and scaled, yet each setter writes one axis of the world position.
        child.transform.SetPositionX(5f);
        child.transform.SetPositionY(6f);
        child.transform.SetPositionZ(7f);
        Assert.Equal(new Vector3(5f, 6f, 7f), child.transform.position);
        child.SetActive(false);
        // Without the flag only the parent's layer changes and the child stays on 0. With it, both
        // reach 9.
        parent.SetLayer(8);
        Assert.Equal(0, child.layer);
        parent.SetLayer(9, true);
        Assert.Equal(new[] { 9, 9 }, new[] { parent.layer, child.layer });

        float[] Xs(Transform t) { return t.Cast<Transform>().Select(c => c.position.x).ToArray(); }
        float[] shuffled = Xs(GameObject.Find("Decorations").transform);
        // The decorations' x positions come back in a different order from the authored 3, 3.5, 4,
        // while still holding the same three values.
        Assert.NotEqual(new[] { 3f, 3.5f, 4f }, shuffled);
        Assert.Equal(new[] { 3f, 3.5f, 4f }, shuffled.OrderBy(x => x));

        PlayerSpawn spawn = Find<PlayerSpawn>("PlayerSpawn_Kitchen");
        spawn.transform.localRotation = Quaternion.Euler(20f, 90f, 10f);
        spawn.cameraXRotation = 15f;
        // From a local rotation of (20, 90, 10), the yaw of 90 is kept, the pitch is taken from
        // cameraXRotation, and the roll is dropped, giving (15, 90, 0).
        Assert.Equal(new Vector3(15f, 90f, 0f), spawn.GetOrientation());

        // "fast" is not a valid scale, so 0.5 stays set. Two seconds of waiting then advance game
        // time by only 1.
        Do("press BackQuote+Equals", "press Tab", "type timescale 0.5", "type timescale fast", "press Escape");
        float start = Time.time;
        Do("wait 2");
        Assert.Equal(1f, Time.time - start, 2);
    }
}
