/*
 * Each frame shows the smoothed frame rate rounded up, so 0.0167 s per frame gives 59.88, shown as
 * 60.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Utils
{
    public class FpsDisplay : MonoBehaviour
    {
        public Text FpsText;

        private void Update()
        {
            float fps = 1.0f / Time.smoothDeltaTime;
            FpsText.text = Mathf.Ceil(fps).ToString();
        }
    }
}
