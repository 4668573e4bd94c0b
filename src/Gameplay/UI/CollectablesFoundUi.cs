/*
 * Each time the panel is enabled, it shows the current level number and the collection-screen
 * sprite stored for that level number in CollectionData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI
{
    public class CollectablesFoundUi : MonoBehaviour
    {
        public TextMeshProUGUI LvlNumber;
        public Image LvlImage;

        private void OnEnable() {
            var gm = GameManager.Instance;
            var currLvl = gm.SceneService.CurrentLevelNumber;
            LvlNumber.text = currLvl.ToString();
            LvlImage.sprite = gm.CollectionData.LevelToCollectionScreen[currLvl];
        }
    }
}
