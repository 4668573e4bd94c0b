/*
 * A single profile slot in the list. It shows a profile name or hides itself when given null.
 * Setting IsSelected turns the first Image found in the slot's hierarchy on or off to mark it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class ProfileSlotUi : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public Button Button;

        private bool _isSelected;

        public string ProfileName { get; private set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // GetComponentInChildren checks this object before its children, so the marker is
                // the first Image found there.
                GetComponentInChildren<Image>().enabled = _isSelected;
            }
        }

        public void SetProfileName(string profileName)
        {
            if (profileName != null)
            {
                ProfileName = profileName;
                gameObject.SetActive(true);
                Text.text = ProfileName;
            }
            else
            {
                // An empty slot keeps "" as its name and is deactivated. Its Text is left as it
                // was.
                ProfileName = "";
                gameObject.SetActive(false);
            }
        }
    }
}
