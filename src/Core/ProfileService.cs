/*
 * Keeps player profiles and shared game data in binary files under the game's app data folder,
 * serialized with Odin's SerializationUtility. One shared file holds the profile list, the last
 * used profile and the settings, and each profile has its own "<name>.dat" file. Init must run
 * first: it stores the GameManager, collects valid achievement names and calls LoadGameData, which
 * loads the shared data and then loads or creates a profile. Switching profiles goes through the
 * CurrentProfile setter, which saves the outgoing profile, records the new name as last used,
 * writes the shared file and raises OnUserProfileChanged. Unlocked achievements are announced one
 * at a time by a queued DOTween slide animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Project._Scripts.Gameplay.UI.CE;
using _Project._Scripts.Utils;
using DG.Tweening;
using I2.Loc;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Core
{
    public partial class ProfileService : MonoBehaviour
    {
        private static readonly string GameDataFilename = "common.dat";
        private static readonly string GameDataFilenameDemo = "common_demo.dat";

        public CanvasGroup AchievementPanel;
        public AchievementsListSO AchievementsList;

        /// <summary>
        /// Durations in seconds for the three steps of the achievement panel sequence: slide down
        /// (show), hold (visible) and slide back up (hide).
        /// </summary>
        [Space(10)]
        public float AchPanelShowTime = 1f;

        public float AchPanelHideTime = 1f;
        public float AchPanelVisibleTime = 6f;

        [Space(10)]
        public string DefaultProfileName = "Player";

        [Space(10)]
        public int MaxProfileNameLength = 10;

        public Texture2D CursorTexture;

        /// <summary>
        /// DeleteProfile clears this field directly, so the setter's save and change event are
        /// skipped.
        /// </summary>
        private PlayerProfileData _currentProfile;
        
        public UnityEvent OnUserProfileChanged { get; } = new UnityEvent();

        public CommonGameData CommonGameData { get; private set; }

        public PlayerProfileData CurrentProfile
        {
            get => _currentProfile;
            // The outgoing profile is saved before the equality check, so assigning the same
            // instance still writes it to disk but does not raise the event or touch the shared
            // data. For a new value, its name becomes LastUsedProfile, the shared file is
            // rewritten and listeners are notified.
            private set
            {
                if (_currentProfile != null)
                {
                    SaveCurrentProfile();
                }  

                if (_currentProfile == value) return;
                _currentProfile = value;
                CommonGameData.LastUsedProfile = _currentProfile.Name;
                Debug.Log($"{nameof(ProfileService)}: current profile set to {CurrentProfile.Name}");
                SaveCommonData();
                OnUserProfileChanged.Invoke();
            }
        }

        /// <summary>
        /// Chosen by GameManager.IsDemo, so demo and full builds keep separate shared data files in
        /// the same folder.
        /// </summary>
        private string CommonGameDataFilename => _gm.IsDemo ? GameDataFilenameDemo : GameDataFilename;

        private GameManager _gm;
        private List<string> _validAchNames;

        private readonly Queue<string> _animationQueue = new Queue<string>();

        /// <summary>
        /// Maps Steam API language names, and at the next field Unity system languages, to I2
        /// Localization codes; both Chinese system languages map to zh-CN.
        /// </summary>
        private static IReadOnlyDictionary<string, string> _steamApiLangToLangCode = new Dictionary<string, string>()
        {
            {"russian", "ru"},
            {"english", "en"},
            {"german", "de"},
            {"brazilian", "pt-BR"},
            {"spanish", "es"},
            {"schinese", "zh-CN"},
        };
        private static IReadOnlyDictionary<SystemLanguage, string> _systemLangToLangCode = new Dictionary<SystemLanguage, string>()
        {
            {SystemLanguage.Russian, "ru"},
            {SystemLanguage.English, "en"},
            {SystemLanguage.German, "de"},
            {SystemLanguage.Portuguese, "pt-BR"},
            {SystemLanguage.Spanish, "es"},
            {SystemLanguage.ChineseSimplified, "zh-CN"},
            {SystemLanguage.Chinese, "zh-CN"},
        };

        /// <summary>
        /// The later methods dereference _gm and _validAchNames, so this must run before them. The
        /// listener is added before LoadGameData, so the profile that call loads or creates already
        /// triggers the all-cards check.
        /// </summary>
        public void Init(GameManager gm)
        {
            _gm = gm;
            _validAchNames = AchievementsList.Achievements.Select(a => a.name).ToList();
            
            OnUserProfileChanged.AddListener(AllCardsFoundAchCheck);
            LoadGameData();
        }

        /// <summary>
        /// Falls back in order: the last used profile if it is listed and deserializes, then the
        /// default profile if it deserializes, then a fresh default profile. A default profile that
        /// is listed but unreadable is deleted first, because CreateProfile refuses names already
        /// in the list.
        /// </summary>
        private void LoadGameData()
        {
            LoadCommonData();

            // load last used profile
            var lastUsedProfileName = CommonGameData.LastUsedProfile;
            if (string.IsNullOrEmpty(lastUsedProfileName) || !CheckProfile(lastUsedProfileName))
            {
                // if no profile was loaded for the last session - check if Player profile exist
                if (CommonGameData.ProfileNames.Contains(DefaultProfileName))
                {
                    // if Player profile exist - try to load it
                    if (CheckProfile(DefaultProfileName))
                    {
                        LoadProfile(DefaultProfileName);
                        return;
                    }
                    
                    // if Player profile can`t be loaded - delete it
                    DeleteProfile(DefaultProfileName);
                }
                // if Player profile does not exists - just create it
                CreateProfile(DefaultProfileName);
                SaveCommonData();
                return;
            }

            // if the last used profile exist - load the profile
            LoadProfile(lastUsedProfileName);
        }

        #region Achievements Methods

        /// <summary>
        /// Unknown names and achievements that are already true are ignored. After unlocking and
        /// queueing the panel, it awards ach_all_achievements once at most one listed achievement
        /// is unrecorded. With 12 listed and 11 keys in the profile, 12 - 11 = 1 triggers the
        /// recursive call, which then stops at the already-unlocked check.
        /// </summary>
        public void UnlockAchievement(string key)
        {
            if (!_validAchNames.Contains(key)) return;
            if (CurrentProfile.Achievements.ContainsKey(key) && CurrentProfile.Achievements[key]) return;

            CurrentProfile.Achievements[key] = true;
            ShowAchievementPanel(key);
            
            if (IsAchievementUnlocked("ach_all_achievements")) return;
            
            var achCount = CurrentProfile.Achievements.Keys.Count;
            if (AchievementsList.Achievements.Count - achCount <= 1)
            {
                UnlockAchievement("ach_all_achievements");
            }
        }

        /// <summary>
        /// Runs on every profile change. It needs 20 cards in BigFish_SE mode and 25 otherwise, the
        /// same counts SceneService uses for the last level.
        /// </summary>
        public void AllCardsFoundAchCheck()
        {
            Debug.Log($"{nameof(ProfileService)} - all cards found ach check running.");
            if (IsAchievementUnlocked("ach_all_cards")) return;

            
            var totalCount = _gm.Config.Mode == GameMode.BigFish_SE ? 20 : 25;
            if (CurrentProfile.CollectedCards.Count >= totalCount)
                _gm.ProfileService.UnlockAchievement("ach_all_cards");
        }

        /// <summary>
        /// Starts a missing counter at 0, increments it and tests every achievement bound to that
        /// type. Nothing is saved here; the count persists with the next profile save.
        /// </summary>
        public void IncreaseAchDataCounter(AchCountableData type)
        {
            var key = PlayerProfileData.AchCountableDataKeys[type];
            if (!CurrentProfile.AchievementsData.ContainsKey(key))
            {
                CurrentProfile.AchievementsData[key] = 0;
            }

            CurrentProfile.AchievementsData[key]++;
            CheckCountableAchievements(type);
        }

        /// <summary>
        /// Each matching achievement unlocks once the shared counter reaches its CountToUnlock.
        /// With thresholds 5 and 20, the fifth increment unlocks the first and the twentieth
        /// unlocks the second.
        /// </summary>
        private void CheckCountableAchievements(AchCountableData type)
        {
            foreach (var ach in AchievementsList.Achievements.Where(a => a.CountableDataType == type))
            {
                var achKey = ach.name;
                if (CurrentProfile.Achievements.ContainsKey(achKey) && CurrentProfile.Achievements[achKey]) continue;

                var count = CurrentProfile.AchievementsData[PlayerProfileData.AchCountableDataKeys[type]];
                if (count >= ach.CountToUnlock)
                {
                    UnlockAchievement(achKey);
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates the scene entry on first use, marks the object true and saves the profile at
        /// once.
        /// </summary>
        public void SetLevelObjectState(string sceneName, string objectName)
        {
            if (!CurrentProfile.Progress.ContainsKey(sceneName))
            {
                CurrentProfile.Progress[sceneName] = new LevelProgressData();
            }

            CurrentProfile.Progress[sceneName].LevelObjectsStates[objectName] = true;
            SaveCurrentProfile();
        }

        /// <summary>
        /// A missing scene entry or a missing object key gives false, and any recorded key gives
        /// true.
        /// </summary>
        public bool GetLevelObjectState(string sceneName, string objectName)
        {
            if (!CurrentProfile.Progress.ContainsKey(sceneName)) return false;
            if (!CurrentProfile.Progress[sceneName].LevelObjectsStates.ContainsKey(objectName)) return false;
            
            return CurrentProfile.Progress[sceneName].LevelObjectsStates.ContainsKey(objectName);
        }

        /// <summary>
        /// Overwrites the shared file with the whole CommonGameData. There is no try/catch here, so
        /// I/O exceptions reach the caller.
        /// </summary>
        public void SaveCommonData()
        {
            var filePath = Path.Combine(_gm.AppDataPath, CommonGameDataFilename);
            var bytes = SerializationUtility.SerializeValue(CommonGameData, DataFormat.Binary);
            File.WriteAllBytes(filePath, bytes);
        }
        /// <summary>
        /// The profile name is used directly as the file name; ValidateProfileName limits names to
        /// letters and digits. Returns false after logging when there is no profile, or when
        /// serialization or the write throws.
        /// </summary>
        public bool SaveCurrentProfile()
        {
            if (CurrentProfile == null)
            {
                Debug.LogError($"Trying to save current profile, but it is null.");
                return false;
            }

            try
            { 
            var profileNameFile = $"{CurrentProfile.Name}.dat";
            var filePath = Path.Combine(_gm.AppDataPath, profileNameFile);
            var bytes = SerializationUtility.SerializeValue(CurrentProfile, DataFormat.Binary);
            File.WriteAllBytes(filePath, bytes);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// Validates without switching. The name must be listed, its file must exist and its bytes
        /// must deserialize as PlayerProfileData; the deserialized result is discarded.
        /// </summary>
        public bool CheckProfile(string profileName)
        {
            if (!CommonGameData.ProfileNames.Contains(profileName))
            {
                Debug.LogError($"Trying to check profile with a name '{profileName}', but name not found.");
                return false;
            }

            var profileNameFile = $"{profileName}.dat";
            var filePath = Path.Combine(_gm.AppDataPath, profileNameFile);
            if (!File.Exists(filePath))
            {
                Debug.LogError($"Trying to check profile with a name '{profileName}', but .dat file does not exists.");
                return false;
            }

            try
            {
                var bytes = File.ReadAllBytes(filePath);
                SerializationUtility.DeserializeValue<PlayerProfileData>(bytes, DataFormat.Binary);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error occured: {e}, while trying to load profile with the name '{profileName}'.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Uses the same checks as CheckProfile, but a successful read is assigned through the
        /// CurrentProfile setter, which saves the previous profile and raises the change event. A
        /// deserialization error returns FILE_NOT_FOUND, the same code as a missing file, and
        /// leaves the current profile unchanged.
        /// </summary>
        public READ_PROFILE_RESULT LoadProfile(string profileName)
        {
            if (!CommonGameData.ProfileNames.Contains(profileName))
            {
                Debug.LogError($"Trying to load profile with a name '{profileName}', but name not found.");
                return READ_PROFILE_RESULT.HASH_NOT_FOUND;
            }

            var profileNameFile = $"{profileName}.dat";
            var filePath = Path.Combine(_gm.AppDataPath, profileNameFile);
            if (!File.Exists(filePath))
            {
                Debug.LogError($"Trying to load profile with a name '{profileName}', but it does not exists.");
                return READ_PROFILE_RESULT.FILE_NOT_FOUND;
            }

            try
            {
                var bytes = File.ReadAllBytes(filePath);
                CurrentProfile = SerializationUtility.DeserializeValue<PlayerProfileData>(bytes, DataFormat.Binary);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error occured: {e}, while trying to load profile with the name '{profileName}'.");
                return READ_PROFILE_RESULT.FILE_NOT_FOUND;
            }

            return READ_PROFILE_RESULT.READ_SUCCESS;
        }
        /// <summary>
        /// Once the name is found in the list, the name is removed and the shared data rewritten
        /// even if the file is absent or cannot be deleted. LastUsedProfile is not cleared here;
        /// LoadGameData falls back when that name no longer checks out.
        /// </summary>
        public void DeleteProfile(string profileName)
        {
            if (!CommonGameData.ProfileNames.Contains(profileName))
            {
                Debug.LogError($"Trying to remove profile with a name '{profileName}', but it does not exists.");
                return;
            }

            if (CurrentProfile != null && CurrentProfile.Name == profileName)
            {
                // Setting the field skips the setter, which would save this profile back to disk.
                _currentProfile = null;
            }

            var profileNameFile = $"{profileName}.dat";
            var filePath = Path.Combine(_gm.AppDataPath, profileNameFile);
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed to delete damaged profile. error: {e.Message}");
                }
            }
            else
            {
                Debug.LogWarning($"Trying to delete profile with a name '{profileName}', but it does not exists.");
            }

            CommonGameData.ProfileNames.Remove(profileName);
            SaveCommonData();
        }
        /// <summary>
        /// Rejects a name already in the list by exact, case-sensitive match; the case-insensitive
        /// check is in ValidateProfileName. The new profile becomes current before its first save,
        /// so the previous profile is saved and the change event fires first. The name joins the
        /// list only after its file is written.
        /// </summary>
        public bool CreateProfile(string profileName)
        {
            if (CommonGameData.ProfileNames.Contains(profileName))
            {
                Debug.LogError($"Trying to create profile with a name '{profileName}' already exists.");
                return false;
            }

            var newProfile = new PlayerProfileData { Name = profileName };
            CurrentProfile = newProfile;
            if (!SaveCurrentProfile())
            {
                Debug.LogError($"Error trying to save new profile {newProfile.Name}.");
                return false;
            }

            CommonGameData.ProfileNames.Add(profileName);
            SaveCommonData();

            return true;
        }
        /// <summary>
        /// A missing or unreadable shared file yields an empty CommonGameData with no profiles and
        /// no last used name, so LoadGameData creates the default profile.
        /// </summary>
        private void LoadCommonData()
        {
            var filePath = Path.Combine(_gm.AppDataPath, CommonGameDataFilename);
            if (!File.Exists(filePath))
            {
                CommonGameData = new CommonGameData();
                return;
            }

            try
            {
                var bytes = File.ReadAllBytes(filePath);
                CommonGameData = SerializationUtility.DeserializeValue<CommonGameData>(bytes, DataFormat.Binary);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error occured: {e}, while trying to load common data.");
                CommonGameData = new CommonGameData();
            }
        }

        /// <summary>
        /// Settings are null on first launch; defaults are then built and stored before use. When
        /// Config.ForceSingleLang is set, the lowercased external language code is used instead of
        /// the saved LangCode, and the saved code stays unchanged. The final save persists any
        /// newly built defaults.
        /// </summary>
        public void ApplyGameSettings()
        {
            var settings = CommonGameData.Settings;

            if (settings == null)
            {
                settings = CommonGameData.Settings = BuildNewGameSettings();
            }

            _gm.SoundService.SetSoundSettings(settings.SoundSettings);
            _gm.DisplayService.SetFullscreen(settings.ScreenSettings.IsFullscreenMode);
            _gm.DisplayService.SetVSync(settings.ScreenSettings.IsVSyncOn);

            LocalizationManager.CurrentLanguageCode = _gm.Config.ForceSingleLang
                ? _gm.ExternalConfig.ForceSingleLangCode.ToLowerInvariant()
                : settings.LangCode;

            Debug.Log($"I2.Loc.LocalizationManager.CurrentLanguageCode ===> {LocalizationManager.CurrentLanguageCode}");
            // A null texture restores the system cursor, and a hotspot of Vector2.zero sits at the
            // texture's top-left corner.
            Cursor.SetCursor( settings.IsSystemCursor ? null : CursorTexture, Vector2.zero, CursorMode.Auto);
            _gm.ProfileService.SaveCommonData();
        }

        /// <summary>
        /// Sets the config's default language, fullscreen on and both volumes at 1, which
        /// SoundService turns into 0 dB. Other fields keep their declared defaults: VSync off and
        /// the custom cursor.
        /// </summary>
        private GameSettings BuildNewGameSettings()
        {
            return new GameSettings
            {
                LangCode = _gm.Config.DefaultLangCode,
                ScreenSettings = new ScreenSettings()
                {
                    IsFullscreenMode = true,
                },
                SoundSettings = new SoundSettings()
                {
                    MusicVolume = 1f,
                    SfxVolume = 1f,
                }
            };
        }
        /// <summary>
        /// CheckProfile runs first so that an unreadable profile is rejected before LoadProfile
        /// assigns anything. On success the file is read twice.
        /// </summary>
        public bool ChangeProfile(string selectedProfileName)
        {
            if (!CheckProfile(selectedProfileName)) return false;
            return LoadProfile(selectedProfileName) == READ_PROFILE_RESULT.READ_SUCCESS;
        }

        /// <summary>
        /// The name is trimmed only for these checks, and callers get back a bool, so they must
        /// trim it themselves before creating the profile. " Hero " trims to "Hero" and is rejected
        /// if "hero" is listed. Inner spaces or punctuation fail the letter-or-digit test.
        /// </summary>
        public bool ValidateProfileName(string profileName)
        {
            profileName = profileName.Trim();

            if (string.IsNullOrEmpty(profileName)) return false;
            if (CommonGameData.ProfileNames.Find(existingPName => string.Equals(profileName, existingPName, StringComparison.OrdinalIgnoreCase)) != null) return false;
            if (profileName.Length > MaxProfileNameLength) return false;

            return IsValidFileName(profileName) && profileName.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// The key comes from SceneService.GetLevelName, so 3 gives "Level_03". A new level gets an
        /// empty entry, which is not saved here.
        /// </summary>
        public LevelProgressData GetLevelProgress(int levelNumber)
        {
            var levelKey = _gm.SceneService.GetLevelName(levelNumber);
            if (!CurrentProfile.Progress.Keys.Contains(levelKey))
            {
                CurrentProfile.Progress[levelKey] = new LevelProgressData();
            }

            return CurrentProfile.Progress[levelKey];
        }
        /// <summary>
        /// Resets in place, so anyone holding this LevelProgressData sees the change. IsCompleted
        /// is kept, and nothing is saved here.
        /// </summary>
        public void ResetLevelProgress(string levelKey)
        {
            if (!CurrentProfile.Progress.Keys.Contains(levelKey))
            {
                return;
            }

            var levelProgress = CurrentProfile.Progress[levelKey];
            levelProgress.LevelObjectsStates = new();
            levelProgress.FoundObjectsCount = 0;
            levelProgress.FoundCollectablesCount = 0;
            levelProgress.TutorialCompleted = false;
        }
        /// <summary>
        /// Any LevelProgressData references held elsewhere keep their old values. The reset reaches
        /// disk only with a later profile save.
        /// </summary>
        public void ResetAllProgress()
        {
            CurrentProfile.Progress = new Dictionary<string, LevelProgressData>();
        }

        private Sequence _achAnimationSequence;

        /// <summary>
        /// While the sequence is active and playing, new keys are queued, and OnComplete shows the
        /// next queued key. The first child rect slides from its resting anchored position down by
        /// its height plus 50 units, holds, then returns. A 120-unit-tall rect moves 170 units down
        /// and back.
        /// </summary>
        private void ShowAchievementPanel(string achKey)
        {
            if (_achAnimationSequence != null && _achAnimationSequence.IsActive() && _achAnimationSequence.IsPlaying())
            {
                _animationQueue.Enqueue(achKey);
                return;
            }

            var ach = AchievementsList.Achievements.Find(ach => ach.name == achKey);
            if (!ach)
            {
                Debug.LogError($"ProfileService::ShowAchievementPanel - missing achievement SO ${achKey}");
                return;
            }
            
            var rect = AchievementPanel.transform.GetChild(0).GetComponent<RectTransform>();
            var targetPosUp = rect.anchoredPosition;
            var targetPosDown = targetPosUp - new Vector2(0, rect.rect.height + 50);

            rect.GetComponentInChildren<AchievementPanel>().SetAchievement(ach);
            
            _achAnimationSequence = DOTween.Sequence()
                .OnStart(() => AchievementPanel.gameObject.SetActive(true))
                .Append(
                    DOTween.To(() => rect.anchoredPosition, x => rect.anchoredPosition = x, targetPosDown,
                            AchPanelShowTime)
                )
                .AppendInterval(AchPanelVisibleTime)
                .Append(
                    DOTween.To(() => rect.anchoredPosition, x => rect.anchoredPosition = x, targetPosUp, AchPanelHideTime)
                )
                .OnComplete(() =>
                {
                    AchievementPanel.gameObject.SetActive(false);
                    if (_animationQueue.Count > 0)
                    {
                        ShowAchievementPanel(_animationQueue.Dequeue());
                    }
                });
        }
        /// <summary>
        /// A key that was never recorded counts as locked.
        /// </summary>
        public bool IsAchievementUnlocked(string achKey) => CurrentProfile.Achievements.ContainsKey(achKey) && CurrentProfile.Achievements[achKey];
        /// <summary>
        /// Flushes the shared data and the current profile whenever the component is disabled,
        /// which Unity also does when the object is destroyed.
        /// </summary>
        private void OnDisable()
        {
            SaveCommonData();
            SaveCurrentProfile();
        }
    }
}
