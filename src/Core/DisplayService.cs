/*
 * Applies frame-rate, vsync and window-mode settings. GameManager runs Init as a coroutine, and
 * its callback fires one frame later. The callback then applies the saved settings through
 * SetVSync and SetFullscreen.
 */
using System;
using System.Collections;
using UnityEngine;

namespace _Project._Scripts.Core
{
    public class DisplayService : MonoBehaviour
    {
        public Vector2Int MinWindowSize;
        
        GameManager _gm;

        Coroutine ChangeScreenModeCoroutine { get; set; }

        public IEnumerator Init(GameManager gm, Action callback)
        {
            _gm = gm;

            Application.targetFrameRate = 60;
            
            yield return null;
            callback();
        }
        
        public void SetVSync(bool isVSyncOn)
        {
            QualitySettings.vSyncCount = isVSyncOn ? 1 : 0;
        }
        
        /// <summary>
        /// Does nothing while ChangeScreenModeCoroutine is non-null. Fullscreen uses the monitor's
        /// current resolution and windowed mode uses MinWindowSize, both at 60 Hz.
        /// </summary>
        public void SetFullscreen(bool isFullscreen)
        {
            if (ChangeScreenModeCoroutine != null)
            {
                return;
            }
            
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            Screen.fullScreen = isFullscreen;
            if (isFullscreen)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true, 60);
            }
            else
            {
                Screen.SetResolution(MinWindowSize.x, MinWindowSize.y, false, 60);
            }

        }

        void OnApplicationQuit()
        {
        }
    }
}
