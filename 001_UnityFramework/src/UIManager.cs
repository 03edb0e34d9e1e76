using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    /// <summary>
    /// Loads, opens and closes the screens. A loaded screen waits hidden under the UI root until
    /// it is opened; closing or DestroyUI destroys it. Open screens form a stack; the top one is
    /// CurrentUI and gets the back key.
    /// </summary>
    [MonoSingletonPath("[UI]/UIManager")]
    public class UIManager : ManagerBase, ISingleton
    {
        public static UIManager Instance
        {
            get { return MonoSingletonProperty<UIManager>.Instance; }
        }

        /// <summary>
        /// Screens whose class is not "UI" + the type name.
        /// </summary>
        private static readonly Dictionary<EUITYPE, string> UIClassNames = new Dictionary<EUITYPE, string>()
        {
            { EUITYPE.GameOver, "UIGameover" },
            { EUITYPE.TopicLessonChoose, "LessonTopicChoose" },
            { EUITYPE.SpellLessonChoose, "LessonTopicChoose" },
            { EUITYPE.TopicStepChoose, "LessonStepChoose" },
            { EUITYPE.SpellStepChoose, "LessonStepChoose" },
            { EUITYPE.TopicExperienceChoose, "FreeLessonChoose" },
            { EUITYPE.SpellExperienceChoose, "FreeLessonChoose" },
        };

        private Dictionary<EUITYPE, UIBase> _loadedUIs;
        private List<UIBase> _openedUIs;
        private Transform _uiRoot;
        private Camera _uiCamera;

        public UIBase CurrentUI
        {
            get { return _openedUIs.Count > 0 ? _openedUIs[_openedUIs.Count - 1] : null; }
        }

        public Vector2 UIRootSize
        {
            get { return UIRoot.UIRootSize; }
        }

        public void OnSingletonInit()
        {
            _loadedUIs = new Dictionary<EUITYPE, UIBase>();
            _openedUIs = new List<UIBase>();
            BroadcastManager.AddListener((ushort)ENotifyID.system_keycode_back, OnBackPressed);
        }

        /// <summary>
        /// Creates the UI camera and the root canvas, scaled from the build size in the config.
        /// </summary>
        public IEnumerator Init()
        {
            GameObject cameraObj = new GameObject("UICamera");
            cameraObj.transform.SetParent(transform, false);
            _uiCamera = cameraObj.AddComponent<Camera>();

            GameObject rootObj = new GameObject("UIRoot");
            rootObj.transform.SetParent(transform, false);
            Canvas canvas = rootObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = _uiCamera;
            CanvasScaler scaler = rootObj.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(ConfigManager.Instance.BuildWidth, ConfigManager.Instance.BuildHeight);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            rootObj.AddComponent<UIRoot>();
            _uiRoot = rootObj.transform;
            yield return null;
        }

        public Camera UICamera()
        {
            return _uiCamera;
        }

        /// <summary>
        /// Loads the screen without opening it (OnCreate runs); a loaded screen is left as it is.
        /// </summary>
        public void LoadUI(EUITYPE type)
        {
            if (GetLoadedUI(type) != null)
                return;
            string name = type.ToString();
            AssetItem item = new AssetItem("ui/" + name.ToLower(), "UI" + name).SetHotUpdate(true).SetFinishCallBack(OnUILoaded, type);
            ResourcesManager.Instance.Load(item);
        }

        private void OnUILoaded(AssetItem item)
        {
            EUITYPE type = (EUITYPE)item.CurrentCustomParameter1();
            GameObject prefab = null;
            if (item.AssetStage == EASSETSTAGE.LOAD_DONE)
            {
                prefab = item.AssetObjectDic[item.AssetNameList[0]] as GameObject;
                ResourcesManager.Instance.UnLoad(item);
            }
            if (prefab == null)
            {
                Debug.LogError("界面加载失败 " + type);
                return;
            }

            GameObject obj = Instantiate(prefab, _uiRoot, false);
            GameObjectTool.ReplaceNameWithoutClone(obj);
            UIBase ui;
            if (!obj.TryGetComponent<UIBase>(out ui))
            {
                ui = (UIBase)obj.AddComponent(GetUIClass(type));
            }
            ui.UIType = type;
            _loadedUIs[type] = ui;
            ui.OnCreate();
            obj.SetActive(false);
        }

        /// <summary>
        /// The screen's class: "UI" + the type name, or the mapped one; plain UIBase when there is
        /// no such screen class.
        /// </summary>
        private static Type GetUIClass(EUITYPE type)
        {
            string className;
            if (!UIClassNames.TryGetValue(type, out className))
            {
                className = "UI" + type;
            }
            Type uiClass = Type.GetType(className);
            if (uiClass == null || !typeof(UIBase).IsAssignableFrom(uiClass))
            {
                uiClass = typeof(UIBase);
            }
            return uiClass;
        }

        public UIBase GetLoadedUI(EUITYPE type)
        {
            UIBase ui;
            _loadedUIs.TryGetValue(type, out ui);
            return ui;
        }

        public bool IsOpen(EUITYPE type)
        {
            for (int i = 0; i < _openedUIs.Count; i++)
            {
                if (_openedUIs[i].UIType == type)
                    return true;
            }
            return false;
        }

        public void OpenUI(EUITYPE type, Callback<UIBase> loadDone = null)
        {
            UIIntent intent = new UIIntent(type);
            intent.LoadDoneCallback = loadDone;
            OpenUI(intent);
        }

        /// <summary>
        /// Puts the screen on top; one not loaded yet is loaded and opened at the end of the frame,
        /// as a bundle loads in the background. A screen already open only gets the new intent.
        /// The one below is paused. The intent's LoadDoneCallback runs last.
        /// </summary>
        public void OpenUI(UIIntent intent)
        {
            if (GetLoadedUI(intent.UIType) == null)
            {
                StartCoroutine(OpenWhenLoaded(intent));
                return;
            }
            Show(intent);
        }

        private IEnumerator OpenWhenLoaded(UIIntent intent)
        {
            yield return new WaitForEndOfFrame();
            LoadUI(intent.UIType);
            Show(intent);
        }

        private void Show(UIIntent intent)
        {
            UIBase ui = GetLoadedUI(intent.UIType);
            if (ui == null)
                return;

            UIBase below = CurrentUI;
            bool isOpen = _openedUIs.Remove(ui);
            _openedUIs.Add(ui);
            ui.transform.SetAsLastSibling();
            if (below != null && below != ui)
            {
                below.OnPause();
            }

            if (isOpen)
            {
                ui.HandleIntent(intent);
                if (below != ui)
                {
                    ui.OnResume();
                }
            }
            else
            {
                ui.gameObject.SetActive(true);
                ui.Open(intent);
            }

            if (intent.LoadDoneCallback != null)
            {
                intent.LoadDoneCallback(ui);
            }
        }

        public void CloseUI(EUITYPE type, Callback closeDone = null)
        {
            CloseUI(GetLoadedUI(type), closeDone);
        }

        /// <summary>
        /// Closes an open screen: it leaves the stack at once, then hides after its
        /// DisappearAnimation (OnStop, then closeDone) and is destroyed (OnDestroy). The screen
        /// that comes on top is resumed.
        /// </summary>
        public void CloseUI(UIBase ui, Callback closeDone = null)
        {
            if (ui == null || !_openedUIs.Contains(ui))
                return;

            bool isTop = CurrentUI == ui;
            _openedUIs.Remove(ui);
            Hide(ui, closeDone);
            if (isTop && CurrentUI != null)
            {
                CurrentUI.OnResume();
            }
        }

        /// <summary>
        /// Closes every open screen, the top first; none is resumed.
        /// </summary>
        public void CloseAllUI()
        {
            List<UIBase> uis = new List<UIBase>(_openedUIs);
            _openedUIs.Clear();
            for (int i = uis.Count - 1; i >= 0; i--)
            {
                if (uis[i] != null)
                {
                    Hide(uis[i], null);
                }
            }
        }

        /// <summary>
        /// Closes the screen if open (OnStop, no animation) and destroys it (OnDestroy).
        /// </summary>
        public void DestroyUI(EUITYPE type)
        {
            UIBase ui = GetLoadedUI(type);
            _loadedUIs.Remove(type);
            if (ui == null)
                return;

            bool isTop = CurrentUI == ui;
            if (_openedUIs.Remove(ui))
            {
                ui.OnStop();
                if (isTop && CurrentUI != null)
                {
                    CurrentUI.OnResume();
                }
            }
            Destroy(ui.gameObject);
        }

        private void Hide(UIBase ui, Callback closeDone)
        {
            _loadedUIs.Remove(ui.UIType);
            ui.DisappearAnimation(() =>
            {
                ui.OnStop();
                ui.gameObject.SetActive(false);
                Destroy(ui.gameObject);
                if (closeDone != null)
                {
                    closeDone();
                }
            });
        }

        private void OnBackPressed()
        {
            if (CurrentUI != null)
            {
                CurrentUI.OnBackPressed();
            }
        }
    }
}
