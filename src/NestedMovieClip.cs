/*
 * Wraps a GAF movie clip behind the movie clip interface. It plays named sequences, flips facing
 * by scale sign, switches child clips whose names start with a symbol id, and recolours parts of
 * the texture atlas. Colour adjustment uses one static cache of tinted materials keyed by the
 * original texture, shared by every instance, and rewrites pixels on the CPU only when the
 * requested adjustment changes. Calling CacheSymbols before setSymbol lets repeated switches reuse
 * a fixed list of child clips instead of searching the hierarchy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GAF.Core;
using GAF.Assets;
using GAF.Objects;
using GAFInternal.Core;

public class NestedMovieClip : IMovieClipInternal {

    GAFMovieClip gafMC;
    public GAFMovieClip GafMC { get { return gafMC; } }

    GAFObjectsManager objectsManager;

    /// <summary>
    /// Maps a symbol id to the child clips found when CacheSymbols ran; created lazily.
    /// </summary>
    private Dictionary<string, List<GAFMovieClip>> cachedSymbols;

    public NestedMovieClip(GAFMovieClip gafMC) {
        this.gafMC = gafMC;
        objectsManager = gafMC.GetComponent<GAFObjectsManager>();
    }

    public string GetCurrentSequence() {
        return gafMC.currentSequence != null ? gafMC.currentSequence.name : null;
    }

    public bool GetVisible() {
        return gafMC.gafTransform.localVisible;
    }

    public void SetVisible(bool value) {
        gafMC.gafTransform.localVisible = value;
    }

    /// <summary>
    /// A null sequence reports false; otherwise the sequence is complete once the frame reaches its
    /// end frame.
    /// </summary>
    public bool IsCurrentSequenceComplete() {
        return gafMC.currentSequence != null && gafMC.internalFrameNumber >= gafMC.currentSequence.endFrame;
    }

    /// <summary>
    /// The name must match too, so checking "down" while "up" plays is false even when "up" has
    /// finished.
    /// </summary>
    public bool IsSequenceComplete(string sequenceName) {
        return gafMC.currentSequence != null && gafMC.currentSequence.name == sequenceName && gafMC.internalFrameNumber >= gafMC.currentSequence.endFrame;
    }

    /// <summary>
    /// The clip is stopped first only when the requested sequence is already current and
    /// allowRestart is true. Wrap mode is applied after the switch: Loop when loop is set, Once
    /// otherwise.
    /// </summary>
    public void setSequence(string animationName, bool loop = false, bool allowRestart = true) {
        if (allowRestart && gafMC.currentSequence != null && gafMC.currentSequence.name == animationName) {
            gafMC.stop();
        }
        gafMC.setSequence(animationName, true);
        gafMC.settings.wrapMode = loop ? GAFWrapMode.Loop : GAFWrapMode.Once;
    }


    private static Dictionary<Texture2D, ColoredMaterial> coloredMaterials;

    /// <summary>
    /// Matching is by name prefix, so id "arm" also switches a child named "armor". Without a cache
    /// entry, every call searches all child clips.
    /// </summary>
    public void setSymbol(string symbolId, string symbolValue, bool permanent = false, string[] extraValuesToKeep = null) {
        if (cachedSymbols != null && cachedSymbols.ContainsKey(symbolId)) {
            foreach (GAFMovieClip childAnimation in cachedSymbols[symbolId]) {
                childAnimation.setSequence(symbolValue);
            }
        } else {
            GAFMovieClip[] childAnimations = gafMC.GetComponentsInChildren<GAFMovieClip>();
            foreach (GAFMovieClip childAnimation in childAnimations) {
                if (childAnimation.name.StartsWith(symbolId)) {
                    childAnimation.setSequence(symbolValue);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same prefix match as setSymbol and searches the children on every call.
    /// </summary>
    public void tintSymbol(string symbolId) {

        Debug.Log("Tinting symbol " + symbolId);

        GAFMovieClip[] childAnimations = gafMC.GetComponentsInChildren<GAFMovieClip>();
        foreach (GAFMovieClip childAnimation in childAnimations) {
            if (childAnimation.name.StartsWith(symbolId)) {
                Debug.Log("childAnimation: " + childAnimation + " (name: " + childAnimation.name + ") - gObjName: " + childAnimation.gameObject.name);
                childAnimation.setColorAndOffset(Color.white, new Vector4(1.0f, 0, 0, 0));
            }
        }
    }


    public void gotoAndPlay(uint frameNumber) {
        gafMC.gotoAndPlay(frameNumber);
    }

    /// <summary>
    /// The objects manager, fetched once in the constructor, is reloaded after the jump.
    /// </summary>
    public void gotoAndStop(uint frameNumber) {
        gafMC.gotoAndStop(frameNumber);
        objectsManager.reload();
    }

    public uint GetCurrentFrame() {
        return gafMC.internalFrameNumber;
    }

    public uint GetNumFrames() {
        return gafMC.getFramesCount();
    }

    /// <summary>
    /// The GAF lookup gives uint.MaxValue for an unknown name, which counts as absent here.
    /// </summary>
    public bool hasSequence(string sequenceName) {
        uint sequenceIndex = gafMC.sequenceNameToIndex(sequenceName);
        return sequenceIndex != uint.MaxValue;
    }

    public void DontPlayAutomatically() {
        gafMC.settings.playAutomatically = false;
        gafMC.settings.wrapMode = GAFWrapMode.Once;
    }

    /// <summary>
    /// Only the sign of the x scale flips, so size is kept and repeat calls change nothing.
    /// </summary>
    public void FaceRight() {
        if (gafMC.transform.localScale.x < 0) {
            gafMC.transform.localScale = new Vector3(-gafMC.transform.localScale.x, gafMC.transform.localScale.y, gafMC.transform.localScale.z);
        }
    }

    public void FaceLeft() {
        if (gafMC.transform.localScale.x > 0) {
            gafMC.transform.localScale = new Vector3(-gafMC.transform.localScale.x, gafMC.transform.localScale.y, gafMC.transform.localScale.z);
        }
    }

    public uint CantFrames() {
        return gafMC.getFramesCount();
    }

    /// <summary>
    /// Playback settings are written before the GameObject is activated and play is called.
    /// </summary>
    public void EnableMovieClip() {
        gafMC.settings.playAutomatically = true;
        gafMC.settings.wrapMode = GAFWrapMode.Once;
        gafMC.gameObject.SetActive( true );
        gafMC.play();
    }

    public void DisableOnAwake() {
        gafMC.gameObject.SetActive( false );
    }


    /// <summary>
    /// Only objects named exactly "color_" plus the id are recoloured, unlike the prefix match of
    /// setSymbol. Objects sharing an atlas get the same tinted texture, and each repaints only its
    /// own atlas rect, so several symbols can carry different adjustments on one texture.
    /// </summary>
    public void AdjustColor(string symbolId, float hueOffset, float saturationAdjustment = 0, float brightnessAdjustment = 0, bool skipInvisibleObjects = true, string[] onlyObjectsWithTheseRootInstances = null) {

        Debug.Log ("Colorizing NESTED symbol " + symbolId + " - hueOffset: " + hueOffset + " - saturationAdjustment: " + saturationAdjustment + " - brightnessAdjustment: " + brightnessAdjustment );

        GAFObject[] gafObjects = gafMC.GetComponentsInChildren<GAFObject>();
        string colorizedSymbolName = "color_" + symbolId;

        foreach (GAFObject gafObject in gafObjects) {
            if (gafObject.name == colorizedSymbolName) {

                ColoredMaterial tintedMaterial = GetTintedMaterial(gafObject);
                gafObject.serializedProperties.customMaterial = tintedMaterial.Material;

                // Repainting is skipped when the material reports this object's requested
                // adjustment as already current, so repeat calls with equal values do no pixel
                // work.
                if (!tintedMaterial.IsCurrentAdjustment(gafObject.serializedProperties, hueOffset, saturationAdjustment, brightnessAdjustment)) {


                    Rect textureRectInAtlas = gafObject.serializedProperties.atlasTextureRect;

                    // The upper bounds are exclusive, so a rect from 0 to 10 covers 10 pixels per row
                    // and 10 rows.
                    for (int y = Mathf.RoundToInt( textureRectInAtlas.yMin ); y < Mathf.RoundToInt(textureRectInAtlas.yMax); y++) {
                        for (int x = Mathf.RoundToInt(textureRectInAtlas.xMin); x < Mathf.RoundToInt(textureRectInAtlas.xMax); x++) {

                            // Rows are flipped against the tinted texture's height: with height
                            // 1024, rect y 10 reads and writes row 1013.
                            int yInAtlas = tintedMaterial.Texture.height - 1 - y;

                            // Pixels are read from the untinted source, so a new adjustment replaces
                            // the earlier one. GetPixel and SetPixel need both textures to be readable on the CPU.
                            Color colorInAtlas = tintedMaterial.OriginalTexture.GetPixel(x, yInAtlas);

                            Color colorComputed = UtilsColor.AdjustColor(colorInAtlas, hueOffset, saturationAdjustment, brightnessAdjustment);

                            tintedMaterial.Texture.SetPixel(x, yInAtlas, colorComputed);
                        }
                    }


                    // One Apply after the whole rect uploads all pixel changes together.
                    tintedMaterial.Texture.Apply();

                    tintedMaterial.SetCurrentAdjustment(gafObject.serializedProperties, hueOffset, saturationAdjustment, brightnessAdjustment);

                }

                // Material names gain a random suffix from 0 to 999999 on each matching call, so
                // they grow over repeated calls.
                gafObject.currentMaterial.mainTexture = tintedMaterial.Texture; 
                gafObject.currentMaterial.name += UnityEngine.Random.Range(0,1000000).ToString();
                gafObject.serializedProperties.customMaterial.name += UnityEngine.Random.Range(0, 1000000).ToString();
            }
        }
        // Reload runs once after the loop, whether or not any object matched.
        gafMC.reload();
    }

    /// <summary>
    /// Static, so every NestedMovieClip shares one tinted material per source texture.
    /// </summary>
    private static ColoredMaterial GetTintedMaterial(GAFObject gafObject) {

        if (coloredMaterials == null) {
            coloredMaterials = new Dictionary<Texture2D, ColoredMaterial>();
        }

        if (coloredMaterials.ContainsKey(gafObject.currentMaterial.mainTexture as Texture2D)) {
            return coloredMaterials[gafObject.currentMaterial.mainTexture as Texture2D];
        } else {
            // After a first call, the object's main texture is the tinted one and no longer a key.
            // This search finds its entry by tinted texture, so a tint is never made of a tint.
            foreach( ColoredMaterial coloredMaterial in coloredMaterials.Values ) {
                if (coloredMaterial.Texture == gafObject.currentMaterial.mainTexture) {
                    return coloredMaterial;
                }
            }
            // otherwise, create new colored version of the material
            ColoredMaterial newColoredMaterial = new ColoredMaterial(UnityEngine.Object.Instantiate<Material>(gafObject.currentMaterial));
            coloredMaterials[gafObject.currentMaterial.mainTexture as Texture2D] = newColoredMaterial;
            return newColoredMaterial;
        }
    }

    /// <summary>
    /// Returns an empty array when the timeline has no sequences; order follows the asset's list.
    /// </summary>
    public string[] getSequences() {
        string[] names = new string[GafMC.asset.getSequences(GafMC.timelineID).Count];

        for (int i = 0; i < GafMC.asset.getSequences(GafMC.timelineID).Count; i++) {
            names[i] = GafMC.asset.getSequences(GafMC.timelineID)[i].name;
        }

        return names;
    }

    public void DebugMC() {
    }

    /// <summary>
    /// The list is a snapshot: clips added to the hierarchy later are not picked up, and repeat
    /// calls for an id keep the first list.
    /// </summary>
    public void CacheSymbols(string symbolId) {
        if (cachedSymbols == null) {
            cachedSymbols = new Dictionary<string, List<GAFMovieClip>>();
        }
        // already cached
        if (cachedSymbols.ContainsKey(symbolId)) {
            return;
        }
        // not found in cache so we create it
        List<GAFMovieClip> list = new List<GAFMovieClip>();
        cachedSymbols.Add(symbolId, list);
        GAFMovieClip[] childAnimations = gafMC.GetComponentsInChildren<GAFMovieClip>();
        foreach (GAFMovieClip childAnimation in childAnimations) {
            if (childAnimation.name.StartsWith(symbolId)) {
                list.Add(childAnimation);
            }
        }
    }

    public GameObject GetGameObject() {
        return gafMC.gameObject;
    }
}
