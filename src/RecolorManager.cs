/*
 * Swaps renderer materials on an object for a color variant. Inspector entries map an original
 * material, or a substring of a material name, to a replacement for each color type. Awake builds
 * both lookup tables once. RecolorObject then rebuilds each affected renderer's material array,
 * preferring name matches over exact material matches, and applies the name lookup to a fur
 * controller's material.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RecolorData
{
    public RecolorType colorType;
    public Material originalMaterial;
    public string originalString;
    public Material newMaterial;
}

public class RecolorManager : MonoBehaviour
{
    public RecolorType storedColor;
    public List<RecolorData> recolorInfo = new List<RecolorData>();
    /// <summary>
    /// Distinct name substrings across all color types, in entry order; the first one contained in
    /// a material name wins.
    /// </summary>
    List<string> stringKeys = new List<string>();
    Dictionary<RecolorType, Dictionary<Material, Material>> replacementDict =
        new Dictionary<RecolorType, Dictionary<Material, Material>>();
    Dictionary<RecolorType, Dictionary<string, Material>> replacementStringDict =
        new Dictionary<RecolorType, Dictionary<string, Material>>();

    void Awake()
    {
        for(int i = 0; i < recolorInfo.Count; i++)
        {
            // Both inner tables are created together, so every color type present has both.
            if(!replacementDict.ContainsKey(recolorInfo[i].colorType))
            {
                replacementDict[recolorInfo[i].colorType] = new Dictionary<Material, Material>();
                replacementStringDict[recolorInfo[i].colorType] = new Dictionary<string, Material>();
            }
            if(!stringKeys.Contains(recolorInfo[i].originalString))
            {
                stringKeys.Add(recolorInfo[i].originalString);
            }
            // A later entry with the same type and original overwrites an earlier one.
            replacementDict[recolorInfo[i].colorType][recolorInfo[i].originalMaterial] = 
                recolorInfo[i].newMaterial;
            replacementStringDict[recolorInfo[i].colorType][recolorInfo[i].originalString] = 
                recolorInfo[i].newMaterial;
        }
    }

    string FindMatchingStringKey(string matName) {
        for(int i = 0; i < stringKeys.Count; i++) {
            // Substring test: with key "Fur", a material named "BodyFur" matches.
            if(matName.Contains(stringKeys[i])) {
                return stringKeys[i];
            }
        }
        return string.Empty;
    }

    Material FindMatchingMat(RecolorType colorType, string matName) {
        string key = FindMatchingStringKey(matName);
        if(key == string.Empty) return null;
        // A key set for another color type only leaves this name unmatched.
        Material mat;
        return replacementStringDict[colorType].TryGetValue(key, out mat) ? mat : null;
    }

    public void RecolorObject(GameObject obj, RecolorType newType) {
        // STORED_COLOR resolves to the storedColor field before any lookup.
        if(newType == RecolorType.STORED_COLOR) {
            newType = storedColor;
        }
        Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in rends)
        {
            bool shouldReplace = false;
            for(int i = 0; i < rend.materials.Length; i++)
            {
                // A renderer with no matching slot is skipped and keeps its array as it is.
                if(replacementDict[newType].ContainsKey(rend.materials[i]))
                {
                    shouldReplace = true;
                    break;
                }
                if(FindMatchingMat(newType, rend.materials[i].name) != null) {
                    shouldReplace = true;
                    break;
                }
            }
            if(!shouldReplace) continue;
            Material mat;
            Material[] newMats = new Material[rend.materials.Length];
            for(int i = 0; i < newMats.Length; i++)
            {
                // In each slot a name match beats an exact material match, and a slot with no
                // match keeps its current material.
                mat = FindMatchingMat(newType, rend.materials[i].name);
                if(mat != null) {
                    newMats[i] = mat;
                    continue;
                }
                if(replacementDict[newType].ContainsKey(rend.materials[i]))
                {
                    newMats[i] = replacementDict[newType][rend.materials[i]];
                }
                else
                {
                    newMats[i] = rend.materials[i];
                }
            }
            // The whole array is assigned back, because changing elements of the array the getter
            // returns doesn't change the renderer.
            rend.materials = newMats;
        }
        FurShaderControllerV1 furController = obj.GetComponentInChildren<FurShaderControllerV1>();
        if(furController != null) {
            // Only the first fur controller found is recolored, and only through the name lookup.
            Material furMat = FindMatchingMat(newType, furController.FurMaterial.name);
            if(furMat != null) {
                furController.FurMaterial = furMat;
            }
        }
    }
}
