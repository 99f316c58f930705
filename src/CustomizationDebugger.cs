/*
 * A keyboard debug tool for one GAF movie clip, active only while its container is assigned and
 * active. The digits 1 to 9 cycle the option for the config "atributos" entry at that position.
 * The position just after the last attribute cycles the colour entry from colorData for gemsonaId.
 * The 0 key resets everything, the arrow keys step through the clip's sequences, and M and N step
 * frames forward and back while stopping playback. All choices live in customizationIndexes, which
 * updateGemsonaView reads to set symbols and colours.
 */
using System;
using UnityEngine;
using GAF;
using GAF.Core;

public class CustomizationDebugger : MonoBehaviour
{
    public GameObject movieClipContainer;

    private MovieClip mcGemsona;
    private String[] sequences;
    private int currentSequenceIdx;
    /// <summary>
    /// Holds one index for each "atributos" key in enumeration order, followed by the colour index,
    /// so at most 29 attributes fit.
    /// </summary>
    private int[] customizationIndexes = new int[30];
    /// <summary>
    /// Set to false by frame stepping with M or N, which makes updateGemsonaView keep the clip
    /// stopped; playCurrentSequence sets it back to true.
    /// </summary>
    private bool isAnimated = true;

    public CustomizationInfo.GemsonaId gemsonaId;

    void Start()
    {
        if (movieClipContainer == null || !movieClipContainer.activeSelf)
            return;

        initializeIndexes();
    }

    void Update()
    {
        if (movieClipContainer == null || !movieClipContainer.activeSelf)
            return;

        checkCustomizationChangeCommands();
    }

    /// <summary>
    /// Returns every choice to its first option and refreshes all symbols and the colour. The
    /// sequence list is read only once, the first time the clip is found.
    /// </summary>
    void initializeIndexes()
    {
        for (int i = 0; i < customizationIndexes.Length; i++)
        {
            customizationIndexes[i] = 0;
        }
        updateGemsonaView();
        if (sequences == null && mcGemsona != null)
        {
            sequences = mcGemsona.getSequences();
            currentSequenceIdx = 0;
            playCurrentSequence();
        }
    }

    void playCurrentSequence()
    {
        if (mcGemsona != null && sequences != null)
        {
            mcGemsona.setSequence(sequences[currentSequenceIdx]);
        }
        isAnimated = true;
    }


    void checkCustomizationChangeCommands()
    {
        // Stays -1 unless a digit from 1 to 9 was pressed. The else-if chain handles only one key
        // per frame, in this order of priority.
        int customizationAttributeIndex = -1;
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            customizationAttributeIndex = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            customizationAttributeIndex = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            customizationAttributeIndex = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            customizationAttributeIndex = 3;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            customizationAttributeIndex = 4;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            customizationAttributeIndex = 5;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            customizationAttributeIndex = 6;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            customizationAttributeIndex = 7;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            customizationAttributeIndex = 8;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            initializeIndexes();
            return;
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow) && sequences != null)
        {
            currentSequenceIdx--;
            if (currentSequenceIdx < 0)
            {
                // Wraps to the last sequence; the arrows wait until the sequences are loaded.
                currentSequenceIdx = sequences.Length - 1;
            }
            playCurrentSequence();
            return;
        }

        else if (Input.GetKeyDown(KeyCode.RightArrow) && sequences != null)
        {
            currentSequenceIdx++;
            if (currentSequenceIdx >= sequences.Length)
            {
                currentSequenceIdx = 0;
            }
            playCurrentSequence();
            return;
        }


        else if (Input.GetKeyDown(KeyCode.M))
        {
            if (mcGemsona != null)
            {
                uint currentFrame = mcGemsona.currentFrame();
                UInt32 nextFrame = currentFrame + 1;
                // Frames count from 1 here: on a 10-frame clip, stepping past frame 10 gives 11,
                // which wraps to 1.
                if (nextFrame > mcGemsona.GetNumFrames())
                    nextFrame = 1;
                mcGemsona.gotoAndStop(nextFrame);
                Debug.Log("Animation: " + mcGemsona.CurrentSequence + " - Frame " + nextFrame);
                isAnimated = false;
            }
            return;
        }


        else if (Input.GetKeyDown(KeyCode.N))
        {
            if (mcGemsona != null)
            {
                uint currentFrame = mcGemsona.currentFrame();
                uint prevFrame = currentFrame - 1;
                // Stepping back from frame 1 gives 0, which wraps to the last frame.
                if (prevFrame < 1)
                    prevFrame = mcGemsona.GetNumFrames();
                mcGemsona.gotoAndStop(prevFrame);
                Debug.Log("Animation: " + mcGemsona.CurrentSequence + " - Frame " + prevFrame);
                isAnimated = false;
            }
            return;
        }

        // Walks the keys to find the attribute at the pressed position, advances its index and
        // wraps at that attribute's option count; with 3 options the index goes 2, then 3, which
        // becomes 0.
        if (customizationAttributeIndex >= 0)
        {
            int attributeIndex = 0;
            foreach (string key in Config.Instance.GetItem("atributos", -1).Keys)
            {
                if (attributeIndex == customizationAttributeIndex)
                {
                    Debug.Log("Changing attribute " + key);
                    int maxArrayCount = Config.Instance.GetItem("atributos", -1)[key].Count;
                    customizationIndexes[attributeIndex] += 1;
                    if (customizationIndexes[attributeIndex] >= maxArrayCount)
                    {
                        customizationIndexes[attributeIndex] = 0;
                    }
                    updateGemsonaView(customizationAttributeIndex);
                    return;
                }
                attributeIndex++;
            }
            // With 4 attributes, key 5 (index 4) lands here and cycles the colorData entries
            // stored under gemsonaId's name. Positions further out do nothing.
            if (attributeIndex == customizationAttributeIndex)
            {
                int maxArrayCount = Config.Instance.GetItem("colorData", -1)[gemsonaId.ToString()].Count;
                customizationIndexes[attributeIndex] += 1;
                if (customizationIndexes[attributeIndex] >= maxArrayCount)
                {
                    customizationIndexes[attributeIndex] = 0;
                }
                updateGemsonaView(customizationAttributeIndex);
                return;
            }
        }
    }

    /// <summary>
    /// An argument of -1 refreshes every attribute and the colour; a position refreshes only that
    /// one. The clip is found lazily, and the method returns early if none exists.
    /// </summary>
    void updateGemsonaView(int attributeNumberToUpdate = -1)
    {
        if (mcGemsona == null)
        {
            findGemsonaMovieClip();
            if (mcGemsona == null)
            {
                Debug.Log("WARNING! - Null gemsona movieclip");
                return;
            }
        }

        int attributeIndex = 0;
        foreach (string key in Config.Instance.GetItem("atributos", -1).Keys)
        {
            if (attributeNumberToUpdate < 0 || attributeNumberToUpdate == attributeIndex)
            {
                var id = Config.Instance.GetItem("atributos", -1)[key][customizationIndexes[attributeIndex]].ToString();
                mcGemsona.setSymbol(key, id);
            }
            attributeIndex++;
        }

        // Colour is applied when it is asked for by number, and on a full refresh with -1.
        if (attributeNumberToUpdate < 0 || attributeIndex == attributeNumberToUpdate)
        {
            var colorGroups = new String[] { "hair", "skin", "uniform" };
            foreach (string cg in colorGroups)
            {
                // Once the loop ends, attributeIndex equals the attribute count, which is where
                // the colour index is stored.
                float hue = float.Parse(Config.Instance.GetItem("colorData", -1)[gemsonaId.ToString()][customizationIndexes[attributeIndex]][cg]["hue"].ToString());
                float sat = float.Parse(Config.Instance.GetItem("colorData", -1)[gemsonaId.ToString()][customizationIndexes[attributeIndex]][cg]["saturation"].ToString());
                float bright = float.Parse(Config.Instance.GetItem("colorData", -1)[gemsonaId.ToString()][customizationIndexes[attributeIndex]][cg]["brightness"].ToString());
                mcGemsona.AdjustColor(cg, hue, sat, bright, true, null);
            }
            attributeIndex++;
        }
        // Keeps a clip that frame stepping paused stopped on the same frame after the changes.
        if (!isAnimated)
        {
            mcGemsona.gotoAndStop(mcGemsona.currentFrame());
        }

        DebugCustomizationInfo();
    }

    /// <summary>
    /// Logs each attribute key with its chosen id, followed by the colour index.
    /// </summary>
    void DebugCustomizationInfo()
    {
        String customizationDebug = "**Customization: ";
        int attributeIndex = 0;
        foreach (string key in Config.Instance.GetItem("atributos", -1).Keys)
        {
            var id = Config.Instance.GetItem("atributos", -1)[key][customizationIndexes[attributeIndex]].ToString();
            customizationDebug += key + ": " + id + " - ";
            attributeIndex++;
        }
        customizationDebug += " - COLOR: " + customizationIndexes[attributeIndex].ToString();
        customizationDebug += " **";
        Debug.Log(customizationDebug);
    }

    /// <summary>
    /// Prefers a MovieClip on the container itself and falls back to one in its children.
    /// </summary>
    void findGemsonaMovieClip()
    {
        if (movieClipContainer != null)
        {
            mcGemsona = movieClipContainer.GetComponent<MovieClip>();

            if (mcGemsona == null)
            {
                mcGemsona = movieClipContainer.GetComponentInChildren<MovieClip>();
            }
        }
    }



}
