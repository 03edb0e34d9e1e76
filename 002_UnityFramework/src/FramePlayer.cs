/*
 * Flip-book animation: shows the sprites of imageSequences in turn on an Image, a SpriteRenderer
 * or both. Update accumulates scaled or unscaled delta time times speed and calls setFrame once
 * 1/frameRate is reached; setFrame wraps or finishes the sequence and draws the current sprite.
 * With frameRate 30 and speed 2, a frame lasts about 1/60 s. Excess time is dropped, so at most
 * one frame advances per Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FramePlayer : MonoBehaviour
{
    public float frameRate = 30;
    public float speed = 1;
    public List<Sprite> imageSequences = new List<Sprite>();
    public Image img;
    public SpriteRenderer spRender;
    public bool playOnEnable = true;
    public bool ignoreTimeScale = false;
    public bool isLoop = true;
    [Header("播放次数，isLoop=true有效，-1为无限循环")]
    public int playTime = -1;
    public bool autoDisable = true;

    private int mIndex = 0;
    private float mFrameTime = 0;
    private bool mIsPlaying = false;
    private Action mEndCallback;

    void OnEnable()
    {
        if (playOnEnable)
        {
            play();
        }
    }

    /// <summary>
    /// A null sequence or callback keeps the previous one. playTime is not reset here, so a count
    /// used up by an earlier run stays at 0.
    /// </summary>
    public void play(List<Sprite> sequence = null, Action callback = null)
    {
        if (sequence != null)
        {
            imageSequences = sequence;
        }

        if (callback != null)
        {
            mEndCallback = callback;
        }
        mIsPlaying = true;
        setFrame(0);
    }

    void setFrame(int frame)
    {
        mIndex = frame;
        mFrameTime = 0;

        // An empty list lands here straight from play.
        if (mIndex >= imageSequences.Count)
        {
            if (isLoop)
            {
                // A positive playTime counts finished passes; -1 is never decremented and so loops
                // forever. With playTime 2, the second wrap leaves it at 0 and Update stops
                // advancing.
                if (playTime > 0)
                {
                    playTime--;
                }
                mIndex = 0;
            }
            else
            {
                if (mEndCallback != null)
                {
                    mEndCallback();
                }
                if (autoDisable)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        if (mIndex < imageSequences.Count)
        {
            Sprite s = imageSequences[mIndex];
            if (img)
            {
                img.sprite = s;
            }
            if (spRender)
            {
                spRender.sprite = s;
            }
        }

    }

    void Update()
    {
        if (mIsPlaying)
        {
            mFrameTime += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            if (mFrameTime >= 1.0f / frameRate)
            {
                // At playTime 0 the player holds the current frame. Only a looping player with
                // autoDisable then turns its GameObject off.
                if (playTime != 0)
                {
                    setFrame(mIndex + 1);
                }
                else
                {
                    if (isLoop)
                    {
                        if (autoDisable)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

}
