/*
 * Browses a list of wallpapers and exports the selected one. Next and Prev step a wrapping index
 * and redraw the preview, using the CE sprite in that game mode. Save copies the wallpaper file
 * from StreamingAssets into the images save folder and opens the success or error modal. While the
 * view is enabled, the last saved path is offered to localized text as the Path parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.CE {
  using Path = System.IO.Path;
  public class WallpaperView : MonoBehaviour, ILocalizationParamsManager {
    [SerializeField] private Image _wallpaperImage;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private ModalWindow _successModal;
    [SerializeField] private ModalWindow _errorModal;
    public List<CollectionWallpaperSO> Wallpapers;

    private CollectionWallpaperSO WallpaperItem => Wallpapers[_currentWallpaperIndex];

    private Sprite _wallpaperSprite;
    private GameManager _gm;
    private int _currentWallpaperIndex;

    /// <summary>
    /// This is static, so every instance answers Path with the most recent save.
    /// </summary>
    private static string LastSaveFilePath;

    public void Save() {
      try {
        // Copy the raw image file from StreamingAssets
        string srcPath = Path.Combine(Application.streamingAssetsPath, WallpaperItem.WallpaperPath);
        
        // The output name is the source name plus _16x9.jpg, so sunset.png becomes
        // sunset_16x9.jpg.
        string fileName = Path.GetFileNameWithoutExtension(srcPath) + "_16x9.jpg";
        
        // Save it in a special save file directory for users
        string dstPath = Path.Combine(_gm.ImagesSavePath, fileName);

        if (!File.Exists(srcPath)) {
          throw new Exception($"Wallpaper file {srcPath} does not exists.");
        }

        // An existing copy is kept and still reported as saved.
        if (!File.Exists(dstPath)) {
          File.Copy(srcPath, dstPath);
        }

        LastSaveFilePath = dstPath;
        _successModal.Open();
      }
      catch (Exception e) {
        // Any failure, such as a missing source file or a copy error, is logged and shown through
        // the error modal.
        Debug.LogError(e);
        _errorModal.Open();
      }
    }

    public void Next() {
      _currentWallpaperIndex += 1;

      // The index wraps both ways. With 3 wallpapers, Next from 2 gives 0, and Prev from 0 gives
      // 2.
      if (_currentWallpaperIndex >= Wallpapers.Count) {
        _currentWallpaperIndex = 0;
      }

      UpdateView();
    }

    public void Prev() {
      _currentWallpaperIndex -= 1;

      if (_currentWallpaperIndex < 0) {
        _currentWallpaperIndex = Wallpapers.Count - 1;
      }

      UpdateView();
    }

    public void GoToFolder() {
      System.Diagnostics.Process.Start(_gm.ImagesSavePath);
    }

    private void UpdateView() {
      _wallpaperImage.sprite = _gm.Config.Mode == GameMode.BigFish_CE ?
        WallpaperItem.UiSpriteCE : WallpaperItem.UiSprite;
    }

    private void Awake() {
      _gm = GameManager.Instance;
      UpdateView();
    }

    private void OnEnable() {
      if (!LocalizationManager.ParamManagers.Contains(this)) {
        LocalizationManager.ParamManagers.Add(this);
      }
    }

    private void OnDisable() {
      LocalizationManager.ParamManagers.Remove(this);
    }

    public virtual string GetParameterValue(string param) {
      return param switch {
        "Path" => LastSaveFilePath,
        _ => null
      };
    }
  }
}
