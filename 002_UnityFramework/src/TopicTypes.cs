/*
 * Serializable data holders that Unity can fill in the inspector: a title and icons for each step
 * type and group type, plus shared UI heights, sprites and colors.
 */
using System;
using UnityEngine;

[Serializable]
public class StepTypeRes
{
    public ETOPICSTEP_TYPE stepType;
    public string title;
    /// <summary>
    /// This is an array, unlike the single sprite in StepGroupTypeRes, so one step type can hold
    /// several icons.
    /// </summary>
    public Sprite[] iconSprite;
}

[Serializable]
public class StepGroupTypeRes
{
    public WordCardType stepGroupType;
    public string title;
    public Sprite iconSprite;
}

[Serializable]
public class UIElementRes
{
    public float listLineHeight;
    public float frameHeight;
    public float nextAndBackHeight;
    public Sprite topicTitleSprite;
    public Sprite backSprite;
    public Sprite nextSprite;
    public Sprite bgSprite;
    public Sprite stepFrame1;
    public Sprite stepFrame2;
    public Sprite stepBase;
    public Sprite reportSprite;
    public Color titleColor1;
    public Color titleColor2;
}
