/*
 * On Awake, builds one play button per clip. Each button is a copy of the ClipPlayButton prefab
 * placed under the grid layout, so the grid arranges it. The copy gets the clip on its AudioSource
 * and shows the clip's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Utils
{
    public class SfxTest : MonoBehaviour
    {
        public List<AudioClip> Clips;

        public GameObject ClipPlayButton;
        public GridLayoutGroup GridLayout;

        private void Awake()
        {
            for (var i = 0; i < Clips.Count; i++)
            {
                var clip = Clips[i];
                var newPlayButton = Instantiate(ClipPlayButton, GridLayout.transform);
                // The prefab needs an AudioSource on its root and a Text on itself or a child, or
                // these lookups return null.
                newPlayButton.GetComponent<AudioSource>().clip = clip;
                newPlayButton.GetComponentInChildren<Text>().text = clip.name;
            }
        }
    }
}
