/*
 * Shows a topic's icon. SetTopicId resolves the topic through ProxyLesson and requests its first
 * step's icon from the asset bundle for the topic's course. The load callback then assigns the
 * sprite to the icon Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    public class TopicIcon : MonoBehaviour
    {
        #region 字段

        [SerializeField] private Image _border;
        [SerializeField] private Image _icon;
        [SerializeField] private Text _topicTitle;

        private Sprite _iconSprite;
        private string _topicId;
        private TopicData _topicData;
        #endregion

        #region 属性


        #endregion

        #region Unity生命周期

        private void Awake()
        {
            InitView();
            AddEvents();
        }

        private void OnDestroy()
        {
            RemoveEvents();
        }

        #endregion

        #region 私有方法

        private void InitView()
        {
        }

        #endregion

        #region 事件监听

        private void AddEvents()
        {
        }


        private void RemoveEvents()
        {
        }

        #endregion

        #region 公开方法

        public void SetTopicId(string topicId)
        {
            _topicId = topicId;

            _topicData = ProxyLesson.Instance.GetTopicById(_topicId);
            LoadAB();
        }

        private void LoadAB()
        {

            var courseID = _topicData.GetBelongCoursesData().Id;
            // The topic must have at least one step.
            var stepData = _topicData.StepDatas[0];
            // The whole bundle path is lower-cased, e.g. course Id "ABC" gives "stepicon/abc". The
            // asset name is the first step's Id.
            AssetItem assetItem = new AssetItem($"stepicon/{courseID}".ToLower(), stepData.Id).
                SetHotUpdate(true).SetFinishCallBack(OnLoadIconFinish);
            ResourcesManager.Instance.Load(assetItem);
        }

        private void OnLoadIconFinish(AssetItem item)
        {
            // Reads _topicData when the callback runs, so if SetTopicId is called again before the
            // load finishes, the lookup uses the newer topic's first step Id.
            _iconSprite = item.AssetObjectDic[_topicData.StepDatas[0].Id] as Sprite;
            UpdateView();
        }

        private void UpdateView()
        {
            _icon.sprite = _iconSprite;
        }

        #endregion
    }
}
