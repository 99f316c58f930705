/*
 * Applies character customisation to a GAF movie clip. Symbols come from a CustomizationInfo or
 * from per-slot persistence, which falls back to config defaults for a body type. Colours come
 * from config colorData as hue, saturation and brightness for each colour group, applied to every
 * partial name listed under that group in colorgroups. A static record of the last colour applied
 * to each body type lets SetColorId skip repeats, and ResetPrevColorId clears that record so the
 * next call applies again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GAF;
using GAF.Core;

public class CharacterCustomizationManager : MonoBehaviour
{
    /// <summary>
    /// Last colorId applied, keyed by body type; an empty string means the next SetColorId always
    /// applies.
    /// </summary>
    private static Dictionary<string, string> prevColorIds = new Dictionary<string, string>();

    public static void ResetPrevColorId(String resetOnlyThisBodytype = "")
    {
        // The keys are copied first so that the dictionary is not written to while its key
        // collection is being enumerated. An empty argument resets every body type; otherwise only
        // the matching one is reset.
        string[] keys = new string[prevColorIds.Keys.Count]; prevColorIds.Keys.CopyTo(keys, 0); foreach (string key in keys)
        {
            if (string.IsNullOrEmpty(resetOnlyThisBodytype) || key == resetOnlyThisBodytype)
                SetPrevColorId(key, string.Empty);
        }
    }

    public static void SetColorId(String bodyType, String colorId, MovieClip mc, bool skipInvisibleObjects = true, String[] onlyObjectsWithTheseRootInstances = null, string forceThisColorGroup = "")
    {
        // A non-empty forced group skips the same-colour check and limits the work to that one
        // group, but the colorId is still recorded afterwards.
        if (!string.IsNullOrEmpty(forceThisColorGroup) || colorId != GetPrevColorId(bodyType))
        {
            foreach (string colorGroup in Config.Instance.GetItem("colorData", -1)[bodyType][colorId].Keys)
            {
                if (string.IsNullOrEmpty(forceThisColorGroup) || forceThisColorGroup == colorGroup)
                {
                    float hue = float.Parse(Config.Instance.GetItem("colorData", -1)[bodyType][colorId][colorGroup]["hue"].ToString());
                    float sat = float.Parse(Config.Instance.GetItem("colorData", -1)[bodyType][colorId][colorGroup]["saturation"].ToString());
                    float bright = float.Parse(Config.Instance.GetItem("colorData", -1)[bodyType][colorId][colorGroup]["brightness"].ToString());

                    // One colour group can cover several partial names, and each gets the same
                    // hue, saturation and brightness.
                    for (int i = 0; i < Config.Instance.GetItem("colorgroups", -1)[colorGroup].Count; i++)
                    {
                        String partialName = Config.Instance.GetItem("colorgroups", -1)[colorGroup][i].ToString();
                        mc.AdjustColor(partialName, hue, sat, bright, skipInvisibleObjects, onlyObjectsWithTheseRootInstances);
                    }
                }
            }
            SetPrevColorId(bodyType, colorId);
        }
        else
        {
            Debug.Log("Not applied! Same color as before.");
        }
    }

    public static void CustomizeFromCustomizationInfo(CustomizationInfo cInfo, MovieClip mc, bool skipInvisibleObjects = true, String[] onlyObjectsWithTheseRootInstances = null, bool setSymbolPermanent = false)
    {
        Debug.Log("CustomizeFromCustomizationInfo: " + cInfo + " - mc: " + mc.name);

        mc.setSymbol("hair", cInfo.hair, setSymbolPermanent);
        mc.setSymbol("uniform", cInfo.uniform, setSymbolPermanent);
        mc.setSymbol("weapon", cInfo.weapon, setSymbolPermanent);
        mc.setSymbol("earth", cInfo.earth, setSymbolPermanent);
        // The colour step may be skipped if the same colour was last applied to this body type.
        SetColorId(cInfo.bodyType, cInfo.color, mc, skipInvisibleObjects, onlyObjectsWithTheseRootInstances);
    }

    public static void CustomizeFromPersistence(String bodyType, MovieClip mc, bool skipInvisibleObjects = true, String[] onlyObjectsWithTheseRootInstances = null, bool setSymbolPermanent = false, int slot = -1)
    {
        var itensToLoad = new[] { "uniform", "hair", "weapon", "earth" };
        foreach (var assetId in itensToLoad)
        {
            // Passing bodyType means empty stored values fall back to that body type's defaults,
            // not the current slot's.
            var pathSymbol = getCustomizationValueFromPersistence(assetId, slot, bodyType);
            mc.setSymbol(assetId, pathSymbol, setSymbolPermanent);
        }

        var colorName = getCustomizationValueFromPersistence("color", slot, bodyType);
        SetColorId(bodyType, colorName, mc, skipInvisibleObjects, onlyObjectsWithTheseRootInstances);
    }

    public static CustomizationInfo getFromPersistenceOrJson(String bodyType)
    {
        var cInfo = new CustomizationInfo();
        cInfo.bodyType = bodyType;

        // Reads use the default slot and no body type, so empty values take the defaults of
        // GetCurrentBodytype rather than of the bodyType argument.
        cInfo.uniform = getCustomizationValueFromPersistence("uniform");
        cInfo.hair = getCustomizationValueFromPersistence("hair");
        cInfo.weapon = getCustomizationValueFromPersistence("weapon");
        cInfo.earth = getCustomizationValueFromPersistence("earth");
        cInfo.color = getCustomizationValueFromPersistence("color");

        return cInfo;
    }

    /// <summary>
    /// An empty stored string falls back to the default for the given body type, or else for the
    /// current slot's.
    /// </summary>
    public static string getCustomizationValueFromPersistence(string assetId, int slot = -1, string bodyType = null)
    {
        // Stored under "customization_" plus the asset id, for example "customization_hair". Only
        // string.Empty triggers the fallback, so a null is returned unchanged.
        var val = Persistence.Instance.GetStringInSlot("customization_" + assetId, slot);

        if (val == string.Empty)
        {
            if (bodyType == null) bodyType = GetCurrentBodytype();
            val = Config.Instance.GetItem("default_customization", -1)[bodyType][assetId].ToString();
        }

        return val;
    }

    public static string GetCurrentBodytype()
    {
        var playerSlot = Persistence.Instance.GetSlot();
        // Slots 0 to 5 map to config keys "slot_0" to "slot_5", so slot 3 reads "slot_3". Any
        // other slot uses default_body_type.
        if (playerSlot >= 0 && playerSlot <= 5)
        {
            return Config.Instance.GetItem("slots_bodytypes", -1)["slot_" + playerSlot.ToString()].ToString();
        }
        else
        {
            return Config.Instance.GetItem("default_body_type", -1).ToString();
        }
    }

    private static string GetPrevColorId(String bodyType)
    {
        // The first lookup stores an empty string, so the first non-empty colour for a body type
        // is always applied.
        if (!prevColorIds.ContainsKey(bodyType))
        {
            prevColorIds[bodyType] = string.Empty;
        }
        return prevColorIds[bodyType];
    }

    private static void SetPrevColorId(String bodyType, string colorId)
    {
        prevColorIds[bodyType] = colorId;
    }
}
