/*
 * Wraps one word card's data and loads its card texture, main audio and second audio from asset
 * bundles on demand. Callers pass callbacks, which are queued until the asset arrives. The texture
 * and main audio share OnResourcesLoadDone, told apart by custom parameter 1 or 2, while the
 * second audio uses its own inline handler. A failed texture or main audio load falls back to a
 * default from Resources; a failed second audio load assigns nothing.
 */
using UnityEngine;
using UnityFramework;

public class WordData : System.IDisposable
{
    public string Word { get; private set; }
    public WordCardData Data { get; private set; }

    public WordData(WordCardData data)
    {
        Data = data;
        // Underscores become spaces, so "ice_cream" becomes "ice cream".
        Word = Data.WordCard.Replace("_", " ");
    }

    /// <summary>
    /// Like Clear, but it also drops any queued callbacks, so a load that finishes later notifies
    /// no one.
    /// </summary>
    public void Dispose()
    {
        _card = null;
        // Unity's bool conversion of the clip is false for null and for destroyed objects, so only
        // live clips are unloaded.
        if (_audio)
        {
            _audio.UnloadAudioData();
        }
        _audio = null;
        if (_audio2)
        {
            _audio2.UnloadAudioData();
        }
        _audio2 = null;
        _getCardCallback = null;
        _getAudioCallback = null;
        _getAudio2Callback = null;
    }

    Texture2D _card;
    AudioClip _audio;
    AudioClip _audio2;

    Callback<WordData, Texture2D> _getCardCallback;
    Callback<WordData, AudioClip> _getAudioCallback;
    Callback<WordData, AudioClip> _getAudio2Callback;

    public Texture2D GetCard()
    {
        return _card;
    }

    /// <summary>
    /// If the card is cached, the callback runs at once and the card is returned. Otherwise the
    /// callback is queued, a load starts and null is returned.
    /// </summary>
    public Texture2D GetCard(Callback<WordData, Texture2D> callback)
    {
        if (_card == null)
        {
            _getCardCallback += callback;
            LoadTexture();
        }
        else
        {
            callback(this, _card);
        }
        return _card;
    }

    public AudioClip GetAudio()
    {
        return _audio;
    }

    public AudioClip GetAudio(Callback<WordData, AudioClip> callback)
    {
        if (_audio == null)
        {
            _getAudioCallback += callback;
            LoadAudio();
        }
        else
        {
            callback(this, _audio);
        }
        return _audio;
    }

    public AudioClip GetAudio2()
    {
        return _audio2;
    }

    public AudioClip GetAudio2(Callback<WordData, AudioClip> callback)
    {

        if (_audio2 == null)
        {
            _getAudio2Callback += callback;
            LoadAudio2();
        }
        else
        {
            callback(this, _audio2);
        }
        return _audio2;
    }

    /// <summary>
    /// With ABResourceName "Apple", the bundle is "wordcard/apple" and the asset is
    /// "apple_texture". The second audio comes from "wordcard_rp/apple" as "apple_rp".
    /// </summary>
    private string CardName
    {
        get
        {
            return Data.ABResourceName + "_texture";
        }
    }

    private string AudioName
    {
        get
        {
            return Data.ABResourceName + "_audio";
        }
    }

    private string Audio2Name
    {
        get
        {
            return Data.ABResourceName + "_rp";
        }
    }

    public void LoadTexture()
    {
        if (_card == null)
        {
            // The 1 passed here comes back through CurrentCustomParameter1 and routes the result
            // to the texture branch. The audio load passes 2.
            AssetItem item = new AssetItem("wordcard/" + Data.ABResourceName.ToLower(), CardName.ToLower()).SetFinishCallBack(
                 new Callback<AssetItem>(OnResourcesLoadDone), 1, null).SetHotUpdate(true);

            ResourcesManager.Instance.Load(item);
        }
    }

    public void LoadAudio()
    {
        if (_audio == null)
        {
            AssetItem item = new AssetItem("wordcard/" + Data.ABResourceName.ToLower(), AudioName.ToLower()).SetFinishCallBack(
                 new Callback<AssetItem>(OnResourcesLoadDone), 2, null).SetHotUpdate(true);

            ResourcesManager.Instance.Load(item);
        }
    }

    public void LoadAudio2()
    {
        if (_audio2 == null)
        {
            AssetItem item = new AssetItem("wordcard_rp/" + Data.ABResourceName.ToLower(), Audio2Name.ToLower()).SetFinishCallBack(
                 delegate (AssetItem asset)
                 {
                     Object obj;
                     // Only a finished load that contains the named asset assigns _audio2.
                     // Otherwise the queued callbacks stay pending.
                     if (asset.AssetStage == EASSETSTAGE.LOAD_DONE &&
                         asset.AssetObjectDic.TryGetValue(Audio2Name.ToLower(), out obj) &&
                         obj != null)
                     {
                         _audio2 = (AudioClip)obj;

                         if (_getAudio2Callback != null)
                         {
                             _getAudio2Callback(this, _audio2);
                             _getAudio2Callback = null;
                         }
                     }
                 }, null, null).SetHotUpdate(true);

            ResourcesManager.Instance.Load(item);
        }
    }

    public void Clear()
    {
        // Unlike Dispose, queued callbacks are kept, so a load still in flight will still notify
        // them.
        _card = null;
        if (_audio)
        {
            _audio.UnloadAudioData();
        }

        _audio = null;
        if (_audio2)
        {
            _audio2.UnloadAudioData();
        }
        _audio2 = null;
    }

    private void OnResourcesLoadDone(AssetItem item)
    {
        if (item == null)
        {
            return;
        }

        // A missing parameter leaves type at 0, which matches neither branch, so nothing is
        // assigned.
        int type = 0;
        if (item.CurrentCustomParameter1() != null)
        {
            type = (int)item.CurrentCustomParameter1();
        }

        if (item.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            Object obj = null;
            if (type == 1)
            {
                // A finished load whose dictionary lacks the asset assigns nothing and leaves the
                // callbacks queued.
                if (item.AssetObjectDic.TryGetValue(CardName.ToLower(), out obj) && obj != null)
                {
                    _card = (Texture2D)obj;
                    if (_getCardCallback != null)
                    {
                        _getCardCallback(this, _card);
                        _getCardCallback = null;
                    }
                }
            }
            else if (type == 2)
            {
                if (item.AssetObjectDic.TryGetValue(AudioName.ToLower(), out obj) && obj != null)
                {
                    _audio = (AudioClip)obj;
                    if (_getAudioCallback != null)
                    {
                        _getAudioCallback(this, _audio);
                        _getAudioCallback = null;
                    }
                }
            }
        }
        else
        {
            if (type == 1)
            {
                Debug.Log("Load word Card Faild = " + Word);
                // The fallback from Resources is passed to the queued callbacks, which are then
                // cleared so each runs only once.
                _card = (Texture2D)Resources.Load("WordCard/WordDefault");
                if (_getCardCallback != null)
                {
                    _getCardCallback(this, _card);
                    _getCardCallback = null;
                }
            }
            else if (type == 2)
            {
                Debug.Log("Load word Audio Faild = " + Word);
                _audio = (AudioClip)Resources.Load("Audio/WordCardAudioDefault");
                if (_getAudioCallback != null)
                {
                    _getAudioCallback(this, _audio);
                    _getAudioCallback = null;
                }
            }
        }
    }
}
