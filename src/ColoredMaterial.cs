/*
 * Wraps a material for recolouring. The constructor renames the material in place, replaces its
 * main texture with an instantiated copy and keeps the original texture. Three dictionaries keyed
 * by atlasElementID record the hue, saturation and lightness last applied. Callers can check
 * IsCurrentAdjustment before repeating work and record new values with SetCurrentAdjustment. The
 * main texture must be a Texture2D for the copy to be made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GAFInternal.Objects;

public class ColoredMaterial
{
    Material material;
    Texture2D texture;
    Texture2D originalTexture;
    Dictionary<uint, float> appliedHUEs;
    Dictionary<uint, float> appliedSaturations;
    Dictionary<uint, float> appliedLightnesses;

    public ColoredMaterial(Material material)
    {
        this.material = material;
        this.material.name = this.material.name + "_TINTED";
        originalTexture = this.material.mainTexture as Texture2D;
        texture = UnityEngine.Object.Instantiate<Texture2D>(this.material.mainTexture as Texture2D);
        texture.name = texture.name + "_TINTED";
        this.material.mainTexture = texture;
        appliedHUEs = new Dictionary<uint, float>();
        appliedSaturations = new Dictionary<uint, float>();
        appliedLightnesses = new Dictionary<uint, float>();
    }

    public Material Material
    {
        get
        {
            return material;
        }
    }

    public Texture2D Texture
    {
        get
        {
            return texture;
        }
    }

    public Texture2D OriginalTexture
    {
        get
        {
            return originalTexture;
        }
    }

    /// <summary>
    /// True only when all three values are recorded for the element and each equals its argument
    /// exactly; an element never recorded gives false.
    /// </summary>
    public bool IsCurrentAdjustment(GAFObjectData serializedProperties, float hueValue, float saturationAdjustment, float lightnessAdjustment)
    {
        return 
            appliedHUEs.ContainsKey(serializedProperties.atlasElementID) && appliedHUEs[serializedProperties.atlasElementID] == hueValue
            && appliedSaturations.ContainsKey(serializedProperties.atlasElementID) && appliedSaturations[serializedProperties.atlasElementID] == saturationAdjustment
            && appliedLightnesses.ContainsKey(serializedProperties.atlasElementID) && appliedLightnesses[serializedProperties.atlasElementID] == lightnessAdjustment;
    }

    /// <summary>
    /// Overwrites any earlier values for the element, so later IsCurrentAdjustment calls compare
    /// against these.
    /// </summary>
    public void SetCurrentAdjustment(GAFObjectData serializedProperties, float hueValue, float saturationAdjustment, float lightnessAdjustment)
    {
        appliedHUEs[serializedProperties.atlasElementID] = hueValue;
        appliedSaturations[serializedProperties.atlasElementID] = saturationAdjustment;
        appliedLightnesses[serializedProperties.atlasElementID] = lightnessAdjustment;
    }
}
