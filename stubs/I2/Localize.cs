// Stand-in for I2 Localization's Localize component (I2.Loc): holds a term and puts its
// translation into the text component on its own GameObject (TextMesh Pro text or UI Text) when
// enabled, when the term is set and whenever the language changes. A term with no translation
// leaves the text as it is.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm;

        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            Apply();
        }

        private void OnEnable()
        {
            if (!LocalizationManager.EnabledLocalizers.Contains(this)) LocalizationManager.EnabledLocalizers.Add(this);
            Apply();
        }

        private void OnDisable() => LocalizationManager.EnabledLocalizers.Remove(this);

        internal void Apply()
        {
            var translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null) return;
            var tmp = GetComponent<TMP_Text>();
            if (tmp != null)
            {
                tmp.text = translation;
                return;
            }
            var uiText = GetComponent<Text>();
            if (uiText != null) uiText.text = translation;
        }
    }
}
