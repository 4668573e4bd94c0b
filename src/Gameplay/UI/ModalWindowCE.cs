/*
 * Adds tabs to a modal window: each toggle in TogglesToContent shows its own content object and
 * hides all the others. Awake shows the first entry's content and then listens to every toggle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    public class ModalWindowCE : ModalWindow
    {
        public ButtonToContentDict TogglesToContent = new ButtonToContentDict();

        void Awake()
        {
            // First() throws on an empty dictionary, so at least one pair must be assigned.
            var firstToggle = TogglesToContent.Keys.First();
            SwitchContentTo(firstToggle);

            foreach (var toggle in TogglesToContent.Keys)
            {
                toggle.onValueChanged.AddListener(val =>
                {
                    // Only the turn-on event switches content, so the event a toggle raises when
                    // turned off changes nothing.
                    if (val)
                    {
                        SwitchContentTo(toggle);
                    }
                });
            }
        }

        private void SwitchContentTo(Toggle toggle)
        {
            // Toggles outside the dictionary are ignored.
            if (!TogglesToContent.ContainsKey(toggle))
            {
                return;
            }

            foreach (var dictItem in TogglesToContent)
            {
                dictItem.Value.gameObject.SetActive(dictItem.Key == toggle);
            }
        }
    }
}
