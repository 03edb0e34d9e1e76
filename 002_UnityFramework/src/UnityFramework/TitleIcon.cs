/*
 * Shows the small icon for a level. SetLevel or SetLevelId stores the level and starts an
 * asynchronous load of the shared icon list. UpdateView then assigns the matching sprite to the
 * serialized Image.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    public class TitleIcon : MonoBehaviour
    {
        #region 字段

        [SerializeField] private Image _icon;

        private int _level = 0;
        #endregion

        #region 属性


        #endregion

        #region Unity生命周期

        private void Start()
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

        private async void UpdateView()
        {
            List<Sprite> levelIcons = await LoadSprites();
            // Level n maps to list index n-1, e.g. level 3 uses index 2; level 0 or below uses
            // index 0.
            int index = _level > 0 ? _level - 1 : 0;
            Sprite icon;
            // An index past the end of the list yields null, and the current sprite is left
            // unchanged.
            if ((icon = levelIcons.ElementAtOrDefault(index)) != null)
            {
                _icon.sprite = icon;
            }               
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

        public async Task<List<Sprite>> LoadSprites()
        {
            // Awaits the shared lazily created task, so every icon waits on the same sprite list.
            return await LevelSystem.MiniLevelIcons.Value;
        }

        public void SetLevel(int level)
        {
            _level = level;
            UpdateView();
        }

        public void SetLevelId(int levelId)
        {
            // Looks the level number up in levelDatas by levelId, then shows it the same way
            // SetLevel does.
            LevelData levelData = ConfigurationManager.Instance.levelDatas[levelId];
            _level = levelData.Level;
            UpdateView();
        }

        #endregion
    }
}
