/*
 * Lets the player preview and export the soundtrack. Awake pairs each child MusicListItem's toggle
 * with its clip. Each toggle plays or stops its clip, and each button copies the track file into
 * the audio save folder. Playing a track mutes the game music, and Update moves to the next item,
 * wrapping to the first, when a clip ends. The last export path is offered to localized text as
 * the Path parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.CE {
  using Path = System.IO.Path;
  [RequireComponent(typeof(AudioSource))]
  public class MusicListView : MonoBehaviour, ILocalizationParamsManager {
    private readonly Dictionary<Toggle, AudioClip> _playTogglesToTrackDict = new();
    private readonly List<MusicListItem> _musicListItems = new();
    public ModalWindow ErrorPanel;
    public ModalWindow SaveSuccessWindow;

    private SoundService _soundService;
    private AudioSource _audioSource;
    private bool _isAudioUnpaused;
    private GameManager _gm;
    /// <summary>
    /// This is static, so every instance answers Path with the most recent export.
    /// </summary>
    private static string LastSaveFilePath;

    private string UploadTrack(CollectionAudioSO track) {
      string trackTitle = LocalizationManager.GetTranslation(track.TitleTerm);

      // Copy the raw audio file from StreamingAssets
      string srcPath = Path.Combine(Application.streamingAssetsPath, track.StreamingAssetsPath);

      // Save it in a special save file directory for users
      string dstPath = Path.Combine(_gm.AudioSavePath, $"{trackTitle}");

      // The file is named after the localized title, so exports made in different languages get
      // different names.
      dstPath += ".mp3";

      if (!File.Exists(srcPath)) {
        throw new Exception($"Audio track file {srcPath} does not exists.");
      }

      // An existing file with that name is kept, and the path is still returned and reported as a
      // success.
      if (!File.Exists(dstPath)) {
        File.Copy(srcPath, dstPath);
      }

      return dstPath;
    }

    public void GoToFolder() {
      System.Diagnostics.Process.Start(_gm.AudioSavePath);
    }

    private void Awake() {
      _gm = GameManager.Instance;
      _soundService = _gm.SoundService;
      _audioSource = GetComponent<AudioSource>();
      _musicListItems.AddRange(GetComponentsInChildren<MusicListItem>());

      AttachListeners();
    }

    private void AttachListeners() {
      _musicListItems.ForEach(item => {
        Toggle playToggle = item.GetComponentInChildren<Toggle>();
        _playTogglesToTrackDict[playToggle] = item.TrackDataItem.MusicClip;

        // Bind toggles
        playToggle.onValueChanged.AddListener((isOn) => {
          if (isOn) {
            OnPlayTogglePressed(playToggle);
          }
          else {
            OnPauseTogglePressed(playToggle);
          }
        });

        // Bind send button
        item.GetComponentInChildren<Button>().onClick.AddListener(() => {
          try {
            LastSaveFilePath = UploadTrack(item.TrackDataItem);
            SaveSuccessWindow.Open();
          }
          catch (Exception e) {
            Debug.LogError(e);
            ErrorPanel.Open();
          }
        });
      });
    }

    private void OnPlayTogglePressed(Toggle toggle) {
      // Turning the other toggles off runs their pause handler, which stops the old clip and
      // unmutes music. The lines below then play the new clip and mute music again.
      _playTogglesToTrackDict.Keys
        .ToList().FindAll(t => t != toggle && t.isOn)
        .ForEach(t => t.isOn = false);

      _audioSource.clip = _playTogglesToTrackDict[toggle];
      _audioSource.Play();
      // This flag marks intended playback, so Update can tell a clip that ran out from a
      // deliberate stop.
      _isAudioUnpaused = true;
      _soundService.MuteMusic();
    }

    private void OnPauseTogglePressed(Toggle toggle) {
      AudioClip track = _playTogglesToTrackDict[toggle];

      if (_audioSource.clip == track) {
        _audioSource.Stop();
        _soundService.UnMuteMusic();
        _isAudioUnpaused = false;
      }
    }

    private void OnDisable() {
      LocalizationManager.ParamManagers.Remove(this);
      // Stop music
      _audioSource.Stop();
      _soundService.UnMuteMusic();
      _isAudioUnpaused = false;

      // Play none tracks
      foreach (var toggle in _playTogglesToTrackDict.Keys) {
        toggle.isOn = false;
      }
    }

    private void Update() {
      if (!_audioSource.isPlaying && _isAudioUnpaused && Application.isFocused) {
        PlayNextTrack();
      }
    }

    private void PlayNextTrack() {
      var currentTrack = _audioSource.clip;
      
      // Find current play toggle, disable it
      var currentPlayTogglePair = _playTogglesToTrackDict
        .FirstOrDefault(x => x.Value == currentTrack);
      
      // Turning the finished toggle off runs the pause handler, which clears the flag before the
      // next toggle restarts playback.
      currentPlayTogglePair.Key.isOn = false;

      // Find next track and play it (by enabling play toggle manually)
      var nextTrackIndex = _musicListItems.FindIndex(
        trackListItem => trackListItem.TrackDataItem.MusicClip == currentTrack) + 1;

      if (nextTrackIndex >= _musicListItems.Count) {
        nextTrackIndex = 0;
      }

      var nextTrack = _musicListItems[nextTrackIndex].TrackDataItem.MusicClip;

      var newPlayTogglePair = _playTogglesToTrackDict
        .FirstOrDefault(x => x.Value == nextTrack);

      // Setting isOn fires onValueChanged, so playback starts in OnPlayTogglePressed.
      newPlayTogglePair.Key.isOn = true;
    }

    private void OnEnable() {
      if (!LocalizationManager.ParamManagers.Contains(this)) {
        LocalizationManager.ParamManagers.Add(this);
      }
    }

    public virtual string GetParameterValue(string param) {
      return param switch {
        "Path" => LastSaveFilePath,
        _ => null
      };
    }
  }
}
