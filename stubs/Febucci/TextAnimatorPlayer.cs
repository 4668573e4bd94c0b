// Stand-in for Text Animator's TextAnimatorPlayer (Febucci.UI): ShowText types the text into the
// TextMesh Pro text on its own GameObject, one character every 0.03 s of game time while the
// player is active and enabled; ShowText(null) or "" empties the text at once.
using System;
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
    public class TextAnimatorPlayer : MonoBehaviour
    {
        private const float CharacterInterval = 0.03f;

        private string _target = "";
        private int _shown;
        private float _elapsed;

        public void ShowText(string text)
        {
            _target = text ?? "";
            _shown = 0;
            _elapsed = 0f;
            Refresh();
        }

        private void Update()
        {
            if (_shown >= _target.Length) return;
            _elapsed += Time.deltaTime;
            _shown = Math.Min(_target.Length, (int)(_elapsed / CharacterInterval));
            Refresh();
        }

        private void Refresh()
        {
            var tmp = GetComponent<TMP_Text>();
            if (tmp != null) tmp.text = _target.Substring(0, _shown);
        }
    }
}
