/*
 * Plays audio through named AudioSource components on one game object, driving each request as an
 * AudioAction whose State is advanced by AudioManager.Update once per frame. A request enters
 * _soundPlayAction in WaitLoad (bundle asset) or Inited (ready clip). Update then loads it through
 * ResourcesManager, starts it on the AudioSource registered under its SourceName, times it against
 * the clip length, and replays or finishes it according to PlayTimes. Finally it runs its finish
 * callbacks, optionally unloads its audio data and drops it from the list. Each AudioSourceCache
 * remembers the non-overlay action it is playing, which the pause, resume and stop calls act on.
 * OnSingletonInit must run before the other members, since it creates the dictionary, the lists
 * and the "music" and "sound" sources.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// One play request; AudioManager.Update reads State each frame and moves it along, so each
    /// state is a step the manager acts on rather than something the action does by itself.
    /// </summary>
    public class AudioAction
    {
        /// <summary>
        /// Usual order is WaitLoad, Loading, Inited, Playing, then back to Inited for another pass
        /// or on to Finish, WaitRelease and Released; Pause is entered from Playing and returns to
        /// it through UnPause.
        /// </summary>
        public enum EAudioActionState
        {
            None,

            WaitLoad,
            Loading,
            Inited,

            Playing,
            Pause,
            Finish,

            WaitRelease,
            Released
        }

        public EAudioActionState State;
        public AudioClip Clip { get; private set; }
        public string SourceName { get; private set; }

        /// <summary>
        /// When true the clip is fired with PlayOneShot and the source does not record the action
        /// as its PlayingAction, so the per-source pause, resume and stop calls do not reach it.
        /// </summary>
        public bool Overlay = false;
        /// <summary>
        /// When true, leaving WaitRelease unloads the clip's audio data; when false the action goes
        /// straight to Released with its data kept.
        /// </summary>
        public bool AutoRelease = true;

        /// <summary>
        /// Passes left to play. Positive values count down to Finish; zero or negative values never
        /// reach Finish and replay until stopped, which is how PlayMusic(AudioClip) repeats with
        /// -1.
        /// </summary>
        public int PlayTimes = 1;

        /// <summary>
        /// Seconds accumulated while Playing, compared with _clipLength to detect the end of a pass
        /// and reset to zero in PlayComplete.
        /// </summary>
        float _countTime = 0;
        float _clipLength = 0;

        string _assetBundleName;
        string _audioName;        

        /// <summary>
        /// Wraps a clip that is already in memory, so the action starts at Inited and skips
        /// loading; AutoRelease is turned off so the caller's clip keeps its audio data after the
        /// action ends.
        /// </summary>
        public AudioAction(AudioClip cl, string sourceName)
        {
            Clip = cl;
            SourceName = sourceName;
            State = EAudioActionState.Inited;

            if (Clip != null)
                _clipLength = Clip.length;

            AutoRelease = false;
        }

        /// <summary>
        /// Defers loading: the action starts at WaitLoad and Update calls LoadAudio on the next
        /// frame. AutoRelease keeps its default of true, so audio data loaded here is unloaded when
        /// the action ends.
        /// </summary>
        public AudioAction(string assetBundleName, string audioName, string sourceName)
        {
            _assetBundleName = assetBundleName;
            _audioName = audioName;
            SourceName = sourceName;
            State = EAudioActionState.WaitLoad;
        }

        /// <summary>
        /// Multicast delegate; SetFinishCallback appends to it and FinishCallback invokes every
        /// handler once with Clip.
        /// </summary>
        Callback<AudioClip> _finishCallBack = null;

        public void Play()
        {
            State = EAudioActionState.Playing;
        }

        public void Pause()
        {
            State = EAudioActionState.Pause;
        }

        public void UnPause()
        {
            State = EAudioActionState.Playing;
        }

        public void Stop()
        {
            State = EAudioActionState.Finish;
        }

        /// <summary>
        /// Update calls this only while State is Playing, so paused time is not counted.
        /// </summary>
        public void CountTime(float time)
        {
            _countTime += time;
        }

        public bool TimeUp()
        {
            return _countTime >= _clipLength;
        }

        /// <summary>
        /// Called by Update when a pass has run its length. Example: PlayTimes 2 becomes 1 with
        /// Inited, so Update restarts it next frame, then 0 with Finish; PlayTimes -1 is left
        /// unchanged and returns to Inited each time.
        /// </summary>
        public void PlayComplete()
        {
            _countTime = 0;
            if (PlayTimes > 0)
            {
                PlayTimes--;
                if (PlayTimes == 0)
                {
                    State = EAudioActionState.Finish;
                }
                else
                {
                    State = EAudioActionState.Inited;
                }
            }
            else
                State = EAudioActionState.Inited;

        }

        /// <summary>
        /// Null is ignored; repeated calls add handlers rather than replacing them.
        /// </summary>
        public void SetFinishCallback(Callback<AudioClip> cb)
        {
            if (cb != null)
            {
                _finishCallBack += cb;
            }
        }

        /// <summary>
        /// Runs from Update on the frame after the action reaches Finish; moving to WaitRelease
        /// afterwards keeps the callbacks from firing again.
        /// </summary>
        public void FinishCallback()
        {
            if (_finishCallBack != null)
            {
                _finishCallBack(Clip);
            }
            State = EAudioActionState.WaitRelease;
        }

        /// <summary>
        /// Does nothing unless both names are non-empty, in which case the action stays in WaitLoad
        /// and Update calls this again every frame. Setting Loading first keeps Update from issuing
        /// a second load while the request is pending.
        /// </summary>
        public void LoadAudio()
        {
            if (!string.IsNullOrEmpty(_assetBundleName) && !string.IsNullOrEmpty(_audioName))
            {
                State = EAudioActionState.Loading;
                AssetItem audioItem = new AssetItem(_assetBundleName, _audioName).SetFinishCallBack(LoadAudioComplate).SetHotUpdate(true);
                ResourcesManager.Instance.Load(audioItem);
            }
        }

        /// <summary>
        /// Load result handler: takes the first asset name in the item and casts the loaded object
        /// to AudioClip. On success it stores the clip, loads its audio data if the import setting
        /// did not preload it, records its length for TimeUp and returns to Inited so Update plays
        /// it. The item is unloaded afterwards in either case, while the clip stays referenced
        /// through Clip.
        /// </summary>
        void LoadAudioComplate(AssetItem item)
        {
            if (item != null)
            {
                string audioName = item.AssetNameList[0];

                UnityEngine.Object obj = null;
                if (item.AssetObjectDic.TryGetValue(audioName, out obj))
                {
                    AudioClip audioClip = (AudioClip)obj;

                    if (audioClip == null)
                    {
                        Debug.LogError("加载音频失败 AssetName = " + item.AssetBundleName + " AudioName = " + audioName);
                        // A failed clip with AutoRelease set skips playing and the finish
                        // callbacks and heads directly toward removal.
                        if (AutoRelease)
                        {
                            State = EAudioActionState.WaitRelease;
                        }
                    }
                    else
                    {
                        Clip = audioClip;
                        if (Clip.preloadAudioData == false)
                        {
                            Clip.LoadAudioData();
                        }
                        State = EAudioActionState.Inited;
                        _clipLength = Clip.length;
                    }
                }
                ResourcesManager.Instance.UnLoad(item);
            }
        }

        /// <summary>
        /// Called from Update for AutoRelease actions; frees the clip's audio data and marks the
        /// action Released so Update removes it from the list.
        /// </summary>
        public void ReleaseAuido()
        {
            if (Clip!=null)
            {
                Clip.UnloadAudioData();
            }
            State = EAudioActionState.Released;
        }
    }


    /// <summary>
    /// Singleton component at the given hierarchy path that owns every AudioSource it creates and
    /// advances AudioAction states each frame in Update.
    /// </summary>
    [MonoSingletonPath("[Audio]/AudioManager")]
    public class AudioManager : ManagerBase, ISingleton
    {
        #region MonoSingleton

        public static AudioManager Instance
        {
            get
            {
                return MonoSingletonProperty<AudioManager>.Instance;
            }
        }

        /// <summary>
        /// Builds the shared state: "music" loops and "sound" is the default effects source, both
        /// starting at volume 1. Other source names get their own AudioSource on first use through
        /// GetAudioSource.
        /// </summary>
        public void OnSingletonInit()
        {
            _audioSourceDic = new Dictionary<string, AudioSourceCache>();

            _audioMusic = this.gameObject.AddComponent<AudioSource>();
            _audioMusic.loop = true;
            _audioSourceDic.Add("music", new AudioSourceCache(_audioMusic));
            SetMusicVolume(1);

            _audioSound = this.gameObject.AddComponent<AudioSource>();
            _soundPausing = false;
            _audioSourceDic.Add("sound", new AudioSourceCache(_audioSound));
            SetSoundVolume(1);

            _soundPlayAction = new List<AudioAction>();
            _releaseAction = new List<AudioAction>();
        }

        #endregion

        AudioSource _audioMusic;
        AudioSource _audioSound;
        bool _soundPausing;

        List<AudioAction> _soundPlayAction;
        /// <summary>
        /// Actions reaching Released during an Update pass are gathered here, removed from
        /// _soundPlayAction after the pass, then cleared.
        /// </summary>
        List<AudioAction> _releaseAction;

        /// <summary>
        /// Maps a source name to its AudioSource and the non-overlay action it is currently
        /// playing.
        /// </summary>
        Dictionary<string, AudioSourceCache> _audioSourceDic;

        class AudioSourceCache
        {
            public AudioSource AudioSource;
            public AudioAction PlayingAction;

            public AudioSourceCache(AudioSource source)
            {
                AudioSource = source;
            }
        }

        #region 更新音频

        /// <summary>
        /// Each action's own case moves it one step per frame, so a stopped action takes Finish,
        /// WaitRelease and Released on three successive frames before removal. Iterating a copy
        /// lets PlayAudio, finish callbacks and other calls add to _soundPlayAction during the
        /// pass; new actions are handled on the next frame.
        /// </summary>
        void Update()
        {
            AudioAction[] cacheAction = _soundPlayAction.ToArray();
            foreach (AudioAction action in cacheAction)
            {
                switch (action.State)
                {
                    case AudioAction.EAudioActionState.None:
                        break;

                    case AudioAction.EAudioActionState.WaitLoad:
                        action.LoadAudio();
                        break;
                    case AudioAction.EAudioActionState.Loading:
                        break;
                    case AudioAction.EAudioActionState.Inited:
                        {
                            //准备好播放了
                            PlayAudio(action);
                            break;
                        }
                    case AudioAction.EAudioActionState.Playing:
                        {
                            //计时器
                            action.CountTime(Time.deltaTime);
                            // The end of a pass is judged by accumulated frame time reaching the
                            // clip length, not by querying the AudioSource.
                            if (action.TimeUp())
                            {
                                //放完一遍了设置为未播放，并检测播放次数
                                AudioSourceCache cache = GetAudioSource(action.SourceName);
                                // Clearing the slot before PlayComplete means that when the action
                                // is replayed next frame, PlayAudio finds no current action to
                                // stop.
                                cache.PlayingAction = null;
                                action.PlayComplete();
                            }
                            break;
                        }
                    case AudioAction.EAudioActionState.Pause:
                        break;
                    case AudioAction.EAudioActionState.Finish:
                        //销毁回调函数
                        action.FinishCallback();
                        break;
                    case AudioAction.EAudioActionState.WaitRelease:
                        // Bundle-loaded actions unload their clip data here; clip-based ones are
                        // only marked Released.
                        if (action.AutoRelease)
                        {
                            action.ReleaseAuido();
                        }
                        else
                        {
                            action.State = AudioAction.EAudioActionState.Released;
                        }
                        break;

                    case AudioAction.EAudioActionState.Released:

                        _releaseAction.Add(action);

                        break;
                    default:
                        break;
                }
            }

            
            // Removal happens after the loop so the pass above sees a stable list; each action is
            // removed by reference.
            foreach (AudioAction action in _releaseAction)
            {
                _soundPlayAction.Remove(action);
            }
            _releaseAction.Clear();


        }

        #endregion

        #region 控制音量
        public void SetMusicVolume(float volume)
        {
            SetSourceVolume("music", volume);
        }

        public void SetSoundVolume(float volume)
        {
            SetSourceVolume("sound", volume);
        }

        /// <summary>
        /// Goes through GetAudioSource, so setting the volume of an unknown non-empty name creates
        /// that source; null or empty names are ignored.
        /// </summary>
        public void SetSourceVolume(string name,float volume)
        {
            AudioSourceCache cache = GetAudioSource(name);
            if (cache != null)
            {
                cache.AudioSource.volume = volume;
            }
        }

        /// <summary>
        /// Returns the cache for a name, creating an AudioSource on demand; the result is null only
        /// for a null or empty name.
        /// </summary>
        AudioSourceCache GetAudioSource(string name)
        {
            AudioSourceCache sourceCache = null;
            if (!string.IsNullOrEmpty(name))
            {
                _audioSourceDic.TryGetValue(name, out sourceCache);
                if (sourceCache == null)
                {
                    sourceCache = AddAudioSource(name);
                }
            }
            return sourceCache;
        }

        /// <summary>
        /// New sources copy the current "sound" volume instead of starting at 1. Remove before Add
        /// drops a key that may map to a null value, because Add throws on an existing key.
        /// </summary>
        AudioSourceCache AddAudioSource(string name)
        {
            AudioSourceCache sourceCache = null;
            _audioSourceDic.TryGetValue(name, out sourceCache);
            if (sourceCache == null)
            {
                AudioSource source = this.gameObject.AddComponent<AudioSource>();
                source.volume = _audioSound.volume;

                _audioSourceDic.Remove(name);
                sourceCache = new AudioSourceCache(source);
                _audioSourceDic.Add(name, sourceCache);
            }
            return sourceCache;
        }

        #endregion

        #region 播放，暂停，继续，停止

        /// <summary>
        /// 播放声音 assetBundleName ， audioName 取成空即播放 Clip 
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="audioName"></param>
        /// <param name="sourceName"></param>
        public AudioAction PlayAudio(string bundleName, string audioName, string sourceName, bool overlay = false,Callback<AudioClip> callBack = null)
        {
            // Only queues the action in WaitLoad with PlayTimes 1; loading and playback start on
            // later Update calls.
            AudioAction action = new AudioAction(bundleName, audioName, sourceName);
            action.Overlay = overlay;
            action.SetFinishCallback(callBack);
            _soundPlayAction.Add(action);
            return action;
        }


        /// <summary>
        /// 播放声音 assetBundleName ， audioName 取成空即播放 Clip 
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="sourceName"></param>
        public AudioAction PlayAudio(AudioClip clip, string sourceName, bool overlay = false, int playTimes = 1, Callback<AudioClip> callBack = null)
        {
            // A null clip queues nothing and returns null; otherwise the action starts at Inited,
            // so the next Update plays it.
            if (clip == null)
                return null;
            
            AudioAction action = new AudioAction(clip, sourceName);
            action.Overlay = overlay;
            action.PlayTimes = playTimes;
            action.SetFinishCallback(callBack);
            _soundPlayAction.Add(action);
            return action;
        }

        /// <summary>
        /// 播放准备好的声音
        /// </summary>
        /// <param name="audioAction"></param>
        void PlayAudio(AudioAction audioAction)
        {
            // Called by Update for Inited actions. Any action the source is tracking is stopped
            // first, which moves it to Finish, even when the new action is an overlay. A
            // non-overlay action replaces the source's clip and becomes PlayingAction; an overlay
            // plays on top through PlayOneShot and is not tracked, though Update still times it.
            if (audioAction != null)
            {
                AudioSourceCache cache = GetAudioSource(audioAction.SourceName);
                if (cache.PlayingAction != null)
                {
                    StopAudio(cache);
                }

                if (audioAction.Overlay==false)
                {
                    cache.AudioSource.clip = audioAction.Clip;
                    //播放声音
                    cache.AudioSource.Play();

                    //了解为播放中
                    audioAction.Play();
                    //标记当前播放的声音
                    cache.PlayingAction = audioAction;
                }
                else
                {
                    cache.AudioSource.PlayOneShot(audioAction.Clip);
                    //了解为播放中
                    audioAction.Play();
                }
            }
        }

        /// <summary>
        /// 暂停指定音源
        /// </summary>
        /// <param name="sourceName"></param>
        public void PauseAudio(string sourceName)
        {
            // Acts only on the tracked non-overlay action; nothing happens when the source has
            // none.
            AudioSourceCache cache = GetAudioSource(sourceName);
            if (cache != null)
            {
                if (cache.PlayingAction != null)
                {
                    cache.AudioSource.Pause();
                    cache.PlayingAction.Pause();
                }
            }
        }

        public void UnPauseAudio(string sourceName)
        {
            AudioSourceCache cache = GetAudioSource(sourceName);
            if (cache != null)
            {
                if (cache.PlayingAction != null)
                {
                    cache.AudioSource.UnPause();
                    cache.PlayingAction.UnPause();
                }
            }
        }


        /// <summary>
        /// Stops the tracked action; Update then finishes and removes it over the following frames.
        /// </summary>
        public void StopAudio(string sourceName)
        {
            AudioSourceCache cache = GetAudioSource(sourceName);
            StopAudio(cache);
        }

        void StopAudio(AudioSourceCache audioSourceCache)
        {
            if (audioSourceCache != null)
            {
                if (audioSourceCache.PlayingAction != null)
                {
                    //停止播放
                    audioSourceCache.AudioSource.Stop();
                    //离开播放状态
                    audioSourceCache.PlayingAction.Stop();
                }
                
            }
        }

        #endregion

        #region 封装音乐接口

        /// <summary>
        /// Resumes the music source only when it has a tracked action; it does not start new music.
        /// </summary>
        public void PlayMusic()
        {
            UnPauseAudio("music");
        }
        /// <summary>
        /// Pauses the music source's tracked action.
        /// </summary>
        public void PushMusic()
        {
            PauseAudio("music");
        }

        /// <summary>
        /// Unlike the clip overload, plays once with PlayTimes 1 and performs no same-track check.
        /// </summary>
        public AudioAction PlayMusic(string bundleName, string musicName)
        {
            return PlayAudio(bundleName, musicName, "music");
        }

        /// <summary>
        /// Avoids restarting music that is already on: if the tracked music action is paused or
        /// playing a clip with the same name, it is resumed or returned as is, so calling
        /// PlayMusic(a) twice yields the same action. Otherwise a new action with PlayTimes -1 is
        /// queued; it replays after every pass until stopped, and the current track is stopped when
        /// Update plays the new one.
        /// </summary>
        public AudioAction PlayMusic(AudioClip clip)
        {
            if (clip == null)
                return null;
            AudioSourceCache cache = GetAudioSource("music");            
            if (cache.PlayingAction != null)
            {
                if (cache.PlayingAction.State == AudioAction.EAudioActionState.Pause)
                {
                    if (cache.PlayingAction.Clip.name.Equals(clip.name))
                    {
                        UnPauseAudio("music");
                        return cache.PlayingAction;
                    }
                }
                else if (cache.PlayingAction.State == AudioAction.EAudioActionState.Playing)
                {
                    if (cache.PlayingAction.Clip.name.Equals(clip.name))
                    {
                        return cache.PlayingAction;                        
                    }
                }
            }
     
            return PlayAudio(clip, "music",false,-1);
        }

        public void ContinueMusic()
        {
            UnPauseAudio("music");
        }

        public void StopMusic()
        {
            StopAudio("music");
        }
        #endregion

        #region 封装声音接口

        /// <summary>
        /// Bundle-loaded sound requests always use the "sound" source.
        /// </summary>
        public AudioAction PlaySound(string assetName, string soundName, bool overlay = false, Callback<AudioClip> callBack = null)
        {
            return PlayAudio(assetName, soundName, "sound", overlay, callBack);
        }

        public AudioAction PlaySound(AudioClip clip, bool overlay = false, int playTimes = 1, Callback<AudioClip> callBack = null)
        {
            return PlayAudio(clip, "sound", overlay, playTimes, callBack);
        }

        /// <summary>
        /// Pauses every source except "music"; each key already exists in the dictionary, so
        /// PauseAudio adds no entry while it is being enumerated.
        /// </summary>
        public void PauseSound()
        {
            foreach (KeyValuePair<string,AudioSourceCache> kp in _audioSourceDic)
            {
                if (kp.Key.Equals("music")==false)
                {
                    PauseAudio(kp.Key);
                }                
            }            
        }

        public void ContinueSound()
        {
            foreach (KeyValuePair<string, AudioSourceCache> kp in _audioSourceDic)
            {
                if (kp.Key.Equals("music") == false)
                {
                    UnPauseAudio(kp.Key);
                }
            }
        }

        /// <summary>
        /// Matches the clip by reference across all sources, "music" included.
        /// </summary>
        public void StopSound(AudioClip clip)
        {
            if (clip != null)
            {
                foreach (KeyValuePair<string, AudioSourceCache> kp in _audioSourceDic)
                {
                    if (kp.Value.PlayingAction != null)
                    {
                        if (kp.Value.PlayingAction.Clip == clip)
                        {
                            StopAudio(kp.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by clip name across all sources including "music"; the Unity object check skips
        /// tracked actions whose clip is missing or destroyed.
        /// </summary>
        public void StopSound(string clipName)
        {
            if (clipName != null)
            {
                foreach (KeyValuePair<string, AudioSourceCache> kp in _audioSourceDic)
                {
                    if (kp.Value.PlayingAction != null)
                    {
                        if (kp.Value.PlayingAction.Clip)
                        {
                            if (kp.Value.PlayingAction.Clip.name.Equals(clipName))
                            {
                                StopAudio(kp.Key);
                            }
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// Unlike the clip overloads, this skips "music" and passes each cache straight to
        /// StopAudio.
        /// </summary>
        public void StopSound()
        {
            foreach (KeyValuePair<string, AudioSourceCache> kp in _audioSourceDic)
            {
                if (kp.Key.Equals("music") == false)
                {
                    StopAudio(kp.Value);
                }
            }
        }
        #endregion
    }
}
