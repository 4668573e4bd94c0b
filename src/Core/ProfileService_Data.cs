/*
 * Declares the serializable data that ProfileService writes: PlayerProfileData goes into each
 * profile file, and CommonGameData with its GameSettings goes into the shared file.
 */
using System.Collections.Generic;
using _Project._Scripts.Utils;
using UnityEngine.Serialization;

namespace _Project._Scripts.Core
{
    [System.Serializable]
    public class PlayerProfileData
    {
        public string Name;

        public Dictionary<string, LevelProgressData> Progress = new();
        public List<string> CollectedCards = new();
        public Dictionary<string, bool> Achievements = new();
        public Dictionary<string, int> AchievementsData = new();

        /// <summary>
        /// The strings are stored as keys in AchievementsData inside save files, so renaming one
        /// makes existing counts start again from 0.
        /// </summary>
        public static readonly IReadOnlyDictionary<AchCountableData, string> AchCountableDataKeys =
            new Dictionary<AchCountableData, string>()
            {
                {AchCountableData.NoCount, "trash"},
                {AchCountableData.FoodClicked, "food-clicked"},
                {AchCountableData.MonitorsClicked, "monitors-clicked"},
                {AchCountableData.PeopleClicked, "people-clicked"},
            };
    }

    [System.Serializable]
    public class LevelsProgressDictionary : UnitySerializedDictionary<string, LevelProgressData>
    {
    }

    [System.Serializable]
    public class LevelObjectsStateDictionary : UnitySerializedDictionary<string, bool>
    {
    }

    [System.Serializable]
    public class LevelProgressData
    {
        public int FoundObjectsCount = 0;
        public int FoundCollectablesCount = 0;
        public bool IsCompleted = false;
        public bool TutorialCompleted = false;
        /// <summary>
        /// Maps object names to states; ProfileService writes only true here and treats any present
        /// key as set.
        /// </summary>
        public Dictionary<string, bool> LevelObjectsStates = new();
    }

    [System.Serializable]
    public class CommonGameData
    {
        /// <summary>
        /// Name of the profile to reopen on the next start; LoadGameData falls back to the default
        /// profile when this one is missing or unreadable.
        /// </summary>
        public string LastUsedProfile;
        /// <summary>
        /// Null until ApplyGameSettings builds defaults.
        /// </summary>
        public GameSettings Settings;
        public List<string> ProfileNames = new List<string>();
    }

    [System.Serializable]
    public class GameSettings
    {
        public string LangCode;
        public bool IsSystemCursor;
        public bool IsDarkColorScheme;
        public ScreenSettings ScreenSettings = new ScreenSettings();
        public SoundSettings SoundSettings = new SoundSettings();
    }
    
    [System.Serializable]
    public class ScreenSettings
    {
        public bool IsVSyncOn = false;
        public bool IsFullscreenMode = true;
    }

    [System.Serializable]
    public class SoundSettings
    {
        public float MusicVolume = 1f;
        public float SfxVolume = 1f;
    }
}
