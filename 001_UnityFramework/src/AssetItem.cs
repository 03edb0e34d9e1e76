using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// One load request for ResourcesManager: a bundle and the asset names to take from it. After
    /// loading, AssetObjectDic holds one entry per name (null for an asset the bundle lacks).
    /// </summary>
    public class AssetItem
    {
        private class FinishCallBackInfo
        {
            public Callback<AssetItem> CallBack;
            public object CustomParameter1;
            public object CustomParameter2;
        }

        public string AssetBundleName { get; private set; }
        public List<string> AssetNameList { get; private set; }
        public Dictionary<string, UnityEngine.Object> AssetObjectDic { get; private set; }
        public EASSETSTAGE AssetStage { get; internal set; }
        /// <summary>
        /// Load from the hot-update folder (when ResourcesManager.UseHotUpdateResources is on).
        /// </summary>
        public bool HotUpdate { get; private set; }

        private List<FinishCallBackInfo> _finishCallBacks = new List<FinishCallBackInfo>();
        private FinishCallBackInfo _currentCallBack;

        public AssetItem(string assetBundleName, params string[] assetNames)
        {
            AssetBundleName = assetBundleName;
            AssetNameList = new List<string>(assetNames);
            AssetObjectDic = new Dictionary<string, UnityEngine.Object>();
            AssetStage = EASSETSTAGE.NONE;
        }

        public AssetItem SetHotUpdate(bool hotUpdate = true)
        {
            HotUpdate = hotUpdate;
            return this;
        }

        /// <summary>
        /// Adds a callback run when loading ends; while it runs, CurrentCustomParameter1/2 give the
        /// parameters passed with it.
        /// </summary>
        public AssetItem SetFinishCallBack(Callback<AssetItem> callBack, object customParameter1 = null, object customParameter2 = null)
        {
            _finishCallBacks.Add(new FinishCallBackInfo()
            {
                CallBack = callBack,
                CustomParameter1 = customParameter1,
                CustomParameter2 = customParameter2
            });
            return this;
        }

        public object CurrentCustomParameter1()
        {
            return _currentCallBack != null ? _currentCallBack.CustomParameter1 : null;
        }

        public object CurrentCustomParameter2()
        {
            return _currentCallBack != null ? _currentCallBack.CustomParameter2 : null;
        }

        internal void Finish()
        {
            for (int i = 0; i < _finishCallBacks.Count; i++)
            {
                _currentCallBack = _finishCallBacks[i];
                if (_currentCallBack.CallBack != null)
                {
                    _currentCallBack.CallBack(this);
                }
            }
            _currentCallBack = null;
        }
    }
}
