/*
 * Fills a dropdown with the localized name of each language and maps the chosen option back to its
 * code through the option text. The code is written to the settings and applied. When the config
 * forces a single language, the list is still filled, but the dropdown is disabled and no listener
 * is added.
 */
using System.Collections.Generic;
using _Project._Scripts.Core;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI.Settings
{
    public class LanguageControl : MonoBehaviour
    {
        public TMP_Dropdown LangDropdown;

        private Dictionary<string, string> _optionTextToLangCode = new Dictionary<string, string>();

        private GameManager _gm;
        
        private void Awake()
        {
            _gm = GameManager.Instance;
            UpdateValues();
            
            if (_gm.Config.ForceSingleLang)
            {
                LangDropdown.interactable = false;
                return;
            }
            
            LangDropdown.onValueChanged.AddListener(OnValueChanged);
        }

        private void UpdateValues()
        {
            List<string> codes = LocalizationManager.GetAllLanguagesCode(true, true);
            _optionTextToLangCode.Clear();
            
            foreach (string code in codes)
            {
                string message = LocalizationManager.GetTranslation($"lang_{code}", true);
                var optionData = new TMP_Dropdown.OptionData(message);
                // Options are appended, and the selection uses codes.IndexOf, so option indices
                // match only if the dropdown starts empty.
                LangDropdown.options.Add(optionData);
                // If two languages share a translated name, the later code wins for that text.
                _optionTextToLangCode[message] = code;
                if (string.Equals(code, LocalizationManager.CurrentLanguageCode,
                        System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // The value is set before the listener exists, so selecting the current
                    // language does not call ApplyGameSettings.
                    LangDropdown.value = codes.IndexOf(code);
                }
            }
        }

        private void OnValueChanged(int index)
        {
            // The code is found by the option's text.
            string lang = _optionTextToLangCode[LangDropdown.options[index].text];
            _gm.ProfileService.CommonGameData.Settings.LangCode = lang;
            _gm.ProfileService.ApplyGameSettings();
        }
    }
}
