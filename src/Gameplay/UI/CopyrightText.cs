using TMPro;
using UnityEngine;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI {
    public class CopyrightText : MonoBehaviour {
        private void Awake() {
            var copyright = GameManager.Instance.Config.Copyright;
            if (string.IsNullOrEmpty(copyright)) {
                gameObject.SetActive(false);
                return;
            }
            GetComponent<TextMeshPro>().text = copyright;
        }
    }
}
