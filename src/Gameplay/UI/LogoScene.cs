/*
 * Plays the startup logo sequence, then loads the main menu. Logos named in the external config
 * are loaded from StreamingAssets and shown on one image. After them, each sprite in the
 * serialized dictionary is shown on another image for its own duration. Each logo fades in from a
 * black overlay and stays for its time unless a click or touch cuts it short. It then fades back
 * to black before the next logo starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    /// <summary>
    /// Maps each logo sprite to its seconds on screen. The key order sets the display order.
    /// </summary>
    [Serializable]
    public class SpriteToFloatDict : UnitySerializedDictionary<Sprite,float>{}
    public class LogoScene : MonoBehaviour
    {
        public SpriteToFloatDict LogoToShowTime;
        public Image Renderer;
        public Image RendererExternal;
        public float DefaultShowTime=3f;
        public Image Overlay;

        private GameManager _gm;
        private Sequence _overlayTween;
        void Start()
        {
            _gm = GameManager.Instance;
            StartCoroutine(LogoSceneCoroutine());
        }

        IEnumerator LogoSceneCoroutine()
        {
            string[] externalLogos = _gm.ExternalConfig.Logos;
            // With an empty list the external image is never activated.
            if (externalLogos.Length > 0)
            {
                RendererExternal.gameObject.SetActive(true);
                for (int i = 0; i < externalLogos.Length; i++)
                {
                    Sprite logo;
                    try
                    {
                        string filename = externalLogos[i];
                        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, filename);
                        logo = filePath.LoadNewSprite(100f, false);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        continue;
                    }

                    if (!logo)
                    {
                        continue;
                    }
                    yield return ShowLogo(logo, DefaultShowTime, RendererExternal);
                    // Frees the texture created for this logo once it has been shown.
                    Destroy(logo.texture);
                }
                RendererExternal.gameObject.SetActive(false);
            }
            
            var spriteKeyCollection = LogoToShowTime.Keys;
            Renderer.gameObject.SetActive(true);
            foreach (var logo in spriteKeyCollection)
            {
                yield return ShowLogo(logo, LogoToShowTime[logo], Renderer);
            }
            Renderer.gameObject.SetActive(false);
            _gm.SceneService.SwitchScene("MainMenu",false);
        }

        /// <summary>
        /// The overlay is reset to black and fades to clear over 0.5 seconds, followed by showTime.
        /// With 3 seconds this makes a 3.5-second sequence. The loop yields before checking input.
        /// Breaking out leaves the sequence running until the next ShowLogo kills it. The closing
        /// 0.2-second fade to black is always waited for.
        /// </summary>
        IEnumerator ShowLogo( Sprite logo, float showTime, Image image)
        {
            if (_overlayTween!=null && _overlayTween.IsActive())
            {
                _overlayTween.Kill();
                _overlayTween = null;
            }
            
            Overlay.color=Color.black;
            image.sprite = logo;
            _overlayTween = DOTween.Sequence().Append(DOTween.To(() => Overlay.color,
                x => Overlay.color = x, new Color(0, 0, 0, 0), 0.5f));
            
            _overlayTween.AppendInterval(showTime);
            while (_overlayTween.IsActive() && _overlayTween.IsPlaying())
            {
                yield return null;
                if (_gm.Input.MouseDownOrTouchStart)
                {
                    break;
                }
            }

            var showOverlayTween = DOTween.To(() => Overlay.color,
                    x => Overlay.color = x, Color.black,
                    0.2f);
            while (showOverlayTween.IsActive() && showOverlayTween.IsPlaying())
            {
                yield return null;
            }
        }
    }
}
