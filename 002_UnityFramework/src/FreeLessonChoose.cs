/*
 * Shows the topic list of a free trial course, builds one card per topic and plays background
 * music. The "CourseType" intent extra picks the course: Main loads course "C1" and Spell loads
 * "C2". Setup then runs in a fixed order: Init, DrawList, PlayBGM. Topic taps and sound requests
 * reach this screen as broadcast custom events, not direct calls. The back, buy and topic-tap
 * paths share the _handelAble flag, so repeated taps are ignored until the next screen has loaded
 * or the parent check fails. Init adds three broadcast listeners and OnDestroy removes them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;


public class FreeLessonChoose:UIBase
{
    public Transform scrollContent;
    public Image tipImg;
    public Button buyBtn;
    public Button backBtn;
    
    public LessonChooseRes lessonChooseRes;
    
    public GameObject[] normalClassPfb;
    
    private int[] _topicTypeIndexs;

    private ECOURSES_TYPE _curCourseType;
    
    private TopicData[] _topicDatas;

    private string _curSoundName;

    private GameObject _buyglowGo;

    /// <summary>
    /// The course type must be parsed before Init, because Init chooses the topic list from it.
    /// Without the extra, _curCourseType keeps its current value.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("CourseType"))
        {
            string str = intent.GetExtra("CourseType") as string;
            if (!string.IsNullOrEmpty(str))
            {
                // Enum.Parse throws ArgumentException if the string is not a member name of
                // ECOURSES_TYPE.
                _curCourseType = (ECOURSES_TYPE) Enum.Parse(typeof(ECOURSES_TYPE), str);
            }
        }
        Init();
        DrawList();
        PlayBGM();
    }

    public override void OnPause()
    {
        base.OnPause();
        // The buy button's glow is hidden while another screen covers this one and shown again in
        // OnResume.
        if (_buyglowGo)
        {
            _buyglowGo.SetActive(false);
        }
    }

    public override void OnResume()
    {
        base.OnResume();
        if (_buyglowGo)
        {
            _buyglowGo.SetActive(true);
        }
    }

    void Init()
    {
        BroadcastManager.AddListener<string, object, object>((ushort) HomeEvent.UI_EVENT_CUSTOM, GetCustomEvent);
        BroadcastManager.AddListener<bool>((ushort) HomeEvent.CHANGEUISTATE, SetHandleable);
        BroadcastManager.AddListener<bool>((ushort) HomeEvent.PAYSUCCESSED, OnLessonPaySuccess);
        
        if (_curCourseType == ECOURSES_TYPE.Main)
        {
            _topicDatas = ProxyLesson.Instance.GetCoursesById("C1").Topics;

        }else if (_curCourseType == ECOURSES_TYPE.Spell)
        {
            _topicDatas = ProxyLesson.Instance.GetCoursesById("C2").Topics;
        }
        
        // Prefab styles repeat in a cycle. For example, 5 topics and 2 prefabs give the indices 0,
        // 1, 0, 1, 0.
        _topicTypeIndexs = new int[_topicDatas.Length];
        int typeCount = normalClassPfb.Length;
        for (int i = 0; i < _topicTypeIndexs.Length; i++)
        {
            _topicTypeIndexs[i] = i % typeCount;
        }
        
        // The buy button must have a child named "Glow". If it doesn't, Find returns null and
        // reading .gameObject throws.
        _buyglowGo = buyBtn.transform.Find("Glow").gameObject;
        buyBtn.onClick.AddListener(OnBuyClick);
        backBtn.onClick.AddListener(OnReturnClick);
        _handelAble = true;
    }
    
    void DrawList()
    {
        for (int i = 0; i < _topicDatas.Length; i++)
        {
            // listIndex equals the topic's position in _topicDatas, the same array that
            // GetCustomEvent indexes with the event's param1.
            TopicItem item = UnityEngine.Object.Instantiate(normalClassPfb[_topicTypeIndexs[i]], scrollContent).GetComponent<TopicItem>();
            item.listIndex = i;
            item.SetTopicData(lessonChooseRes, _topicDatas[i]);
        }
    }

    void PlayBGM()
    {
        string bgmName = "BGM_Level2";
        // A null result is ignored. The clip is played only on LOAD_DONE and is read from
        // AssetObjectDic under the same name that was requested.
        Callback<AssetItem> callback = delegate (AssetItem assetItem)
        {
            if (assetItem == null)
            {
                return;
            }
            if (assetItem.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                ProxyPlayer.Instance.curBGM = assetItem.AssetObjectDic[bgmName] as AudioClip;
                AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
                AudioManager.Instance.PlayMusic();
            }
            else
            {
                Debug.LogError("背景音乐加载失败 " + assetItem.AssetBundleName);
            }
        };
        // Loads "BGM_Level2" from the "audio/bgm" bundle with hot update enabled, and the callback
        // above runs when loading finishes.
        AssetItem assetItem2 = new AssetItem("audio/bgm", bgmName).SetHotUpdate(true).
            SetFinishCallBack(callback, null, null);
        ResourcesManager.Instance.Load(assetItem2);
    }

    public override void OnBackPressed()
    {
        OnReturnClick();
    }

    /// <summary>
    /// Goes back to the chooser that matches the course type. This screen closes only in the load
    /// callback, after the new screen exists, and clearing _handelAble first blocks a second tap.
    /// </summary>
    void OnReturnClick()
    {
        if (!_handelAble) return;

        _handelAble = false;
        if (_curCourseType == ECOURSES_TYPE.Spell)
        {
            UIManager.Instance.OpenUI(EUITYPE.SpellLessonChoose, delegate(UIBase uiBase)
            {
                UIManager.Instance.CloseUI(this);
            });
        }
        else
        {
            UIManager.Instance.OpenUI(EUITYPE.TopicLessonChoose, delegate(UIBase uiBase)
            {
                UIManager.Instance.CloseUI(this);
            });
        }
    }

    void OnBuyClick()
    {
        if (!_handelAble) return;
        // The network check runs before input is locked, so a failed check leaves the screen
        // usable.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.ParentLock, delegate(UIBase arg1)
        {
            UIParentLock menu = (UIParentLock) arg1;
            if (menu != null)
                menu.InitData(delegate(bool isRight, bool isError)
                {
                    UIManager.Instance.CloseUI(EUITYPE.ParentLock);
                    // A wrong parent-lock answer re-enables input and stops the purchase.
                    if (!isRight)
                    {
                        _handelAble = true;
                        return;
                    }

                    PaymentManager.Instance.PaymentEnterWay = new PaymentEnterWay(EPAYMENTENTERWAY.BuyLessonChoose_Upgrade);

                    // Input is enabled again only after the loading screen is up. The H5 payment
                    // page then opens and an analytics event is logged, with a label chosen by
                    // course type.
                    UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
                    {
                        _handelAble = true;
                        PayUIControler.Instance.OpenInterH5(); 
                        if (_curCourseType == ECOURSES_TYPE.Main)
                        {
                            UmengHandle.Instance.Event(UmengEvent.buy_open, "主题课程_体验课_课程介绍");
                        }
                        else
                        {
                            UmengHandle.Instance.Event(UmengEvent.buy_open, "自然拼读_体验课_课程介绍");
                        }
                    });
                });
        });
    }

    /// <summary>
    /// The screen closes only on a PAYSUCCESSED broadcast carrying true.
    /// </summary>
    void OnLessonPaySuccess(bool isSuccess)
    {
        if (isSuccess)
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    void GetCustomEvent(string eventName, object param1, object param2)
    {
        // For "TopicClick", param1 must be an int index into _topicDatas. The step chooser
        // receives the course type and that topic's data, and this screen closes once the step
        // chooser has loaded.
        if (eventName.Equals("TopicClick"))
        {
            UIIntent intent;
            int idx = (int) param1;
            if (_curCourseType == ECOURSES_TYPE.Main)
            {
                intent = new UIIntent(EUITYPE.TopicStepChoose);
            }
            else
            {
                intent = new UIIntent(EUITYPE.SpellStepChoose);
            }
            intent.PutExtra("type", _curCourseType.ToString());
            intent.PutExtra("topicData", _topicDatas[idx]);
            intent.LoadDoneCallback = delegate(UIBase uiBase)
            {
                UIManager.Instance.CloseUI(this);
            };
            UIManager.Instance.OpenUI(intent);
            // This screen also listens to CHANGEUISTATE, so this broadcast sets its own
            // _handelAble to false through SetHandleable.
            BroadcastManager.Broadcast<bool>((ushort)HomeEvent.CHANGEUISTATE, false);
        }

        // For "PlaySound", param1 is the asset name and param2 is the sound name.
        if (eventName.Equals("PlaySound"))
        {
            PlaySound((string)param1, (string)param2);
        }
    }
    
    void SetHandleable(bool handleAble)
    {
        _handelAble = handleAble;
    }
    
    void StopCurSound()
    {
        if (!string.IsNullOrEmpty(_curSoundName))
        {
            AudioManager.Instance.StopSound(_curSoundName);
        }
    }

    void PlaySound(string assetName, string soundName, bool overlay = false,
        Callback<AudioClip> callBack = null)
    {
        // The sound name is stored so that StopCurSound can stop this sound later.
        _curSoundName = soundName;
        AudioManager.Instance.PlaySound(assetName, soundName, overlay, null);
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<string, object, object>((ushort) HomeEvent.UI_EVENT_CUSTOM, GetCustomEvent);
        BroadcastManager.RemoveListener<bool>((ushort) HomeEvent.CHANGEUISTATE, SetHandleable);
        BroadcastManager.RemoveListener<bool>((ushort) HomeEvent.PAYSUCCESSED, OnLessonPaySuccess);
    }
}
