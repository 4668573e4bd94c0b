/*
 * Sets up the game at start-up and owns its services. Awake runs once as a persistent singleton.
 * It builds the per-user data folder from Config.Mode and reads the English title from
 * localization. It then merges the external settings file into Config and initialises the scene,
 * sound, profile and display components that sit on the same GameObject. Other code reaches those
 * services through Instance. The export folder properties create their folders on demand under the
 * user's documents folder.
 */
using System;
using System.IO;
using _Project._Scripts.Gameplay;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Utils;
using I2.Loc;
using UnityEngine;
using Environment = System.Environment;

namespace _Project._Scripts.Core
{
    public class GameManager : MonoBehaviour
    {
        #region DATA

        public LevelsDataSO LevelsData;
        public CollectionSettingsSO CollectionData;
        public ColorSchemesSO ColorSchemes;
        public GameConfig Config;
        
        #endregion

        /// <summary>
        /// Set only by the first Awake. Later copies destroy themselves, so the value stays the
        /// original object.
        /// </summary>
        public static GameManager Instance { get; private set; }

        public InputWrapper Input { get; private set; }
        public SceneService SceneService { get; private set; }
        public SoundService SoundService { get; private set; }
        public ProfileService ProfileService { get; private set; }
        public DisplayService DisplayService { get; private set; }

        public string AppDataPath { get; private set; }
        public string GameTitle { get; private set; }
        public GameControllerExternalConfig ExternalConfig { get; private set; }

        /// <summary>
        /// The path is rebuilt on every read and the folder is created if missing, so callers can
        /// write to the result straight away. GameTitle must already be set by Awake.
        /// </summary>
        public string AudioSavePath
        {
            get
            {
                var path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GameTitle), "OST");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public string ImagesSavePath
        {
            get
            {
                var path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GameTitle), "Images");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public bool IsDemo => Config.Mode is GameMode.Demo or GameMode.Demo_Gog;
        public bool IsBfg => Config.Mode is GameMode.BigFish_CE or GameMode.BigFish_SE;

        #region MONO
        
        /// <summary>
        /// The order matters. Config.Mode must be serialized before Awake, because the data path
        /// and the title depend on it. The external config is merged before InitModules, so the
        /// services see the overridden values.
        /// </summary>
        void Awake()
        {
            // A second GameManager, for example one placed in another scene, is destroyed before
            // it touches any shared state.
            if (Instance != null)
            {
                Debug.LogError("GameController Instance was already instantiated!");
                Destroy(gameObject);
                return;
            }
            
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Application.runInBackground = false;
            
            AppDataPath = BuildAppDataPath(Config.Mode);
            Directory.CreateDirectory(AppDataPath);
            
            var appNameTerm = Config.Mode == GameMode.BigFish_CE ? "App_Name_CE" : "App_Name";
            GameTitle = LocalizationManager.GetTranslation(appNameTerm, overrideLanguage: "English");

            PlayerPrefs.DeleteAll();
            LoadExternalConfig();
            InitModules();
        }
        #endregion
        
        /// <summary>
        /// The file is read from StreamingAssets. Any failure, such as a missing file or bad JSON,
        /// is logged and replaced with defaults. Each override applies only when its value is
        /// usable. A language code must map to a language LocalizationManager knows, which gives a
        /// non-empty name. Cheats can only be switched on here, never off.
        /// </summary>
        void LoadExternalConfig()
        {
            try
            {
                var configPath = Path.Combine(Application.streamingAssetsPath, "ExternalConfig.json");
                ExternalConfig = GameControllerExternalConfig.CreateFromJson(File.ReadAllText(configPath));
            }
            catch (Exception e)
            {
                Debug.LogError("GameManager::Awake - failed to load external config file. Fallback to default.");
                Debug.LogError(e);
                
                ExternalConfig = new GameControllerExternalConfig(); // use a fallback
            }

            if (!string.IsNullOrEmpty(ExternalConfig.DefaultLangCode) &&
                LocalizationManager.GetLanguageFromCode(ExternalConfig.DefaultLangCode) != string.Empty)
            {
                Config.DefaultLangCode = ExternalConfig.DefaultLangCode;
            }

            if (ExternalConfig.Cheats)
            {
                Config.CheatsEnabled = true;
            }

            if (!string.IsNullOrEmpty(ExternalConfig.Copyright))
            {
                Config.Copyright = ExternalConfig.Copyright;
            }

            // Unlike DefaultLangCode, this code is upper-cased before lookup. Only the flag is
            // set; the code itself stays in ExternalConfig.
            if (!string.IsNullOrEmpty(ExternalConfig.ForceSingleLangCode) &&
                LocalizationManager.GetLanguageFromCode(ExternalConfig.ForceSingleLangCode.ToUpper()) != string.Empty)
            {
                Config.ForceSingleLang = true;
            }
        }

        /// <summary>
        /// Every service is fetched from this GameObject, so all of them must be attached to it.
        /// Scene, sound and profile services start in that order. ApplyGameSettings waits for the
        /// display callback, one frame later, so display settings are applied after DisplayService
        /// sets its frame rate.
        /// </summary>
        void InitModules()
        {
            Input = GetComponent<InputWrapper>();

            SceneService = GetComponent<SceneService>();
            SceneService.Init(this);

            SoundService = GetComponent<SoundService>();
            SoundService.Init(this);

            ProfileService = GetComponent<ProfileService>();
            ProfileService.Init(this);


            DisplayService = GetComponent<DisplayService>();
            StartCoroutine(DisplayService.Init(this, () =>
            {
                ProfileService.ApplyGameSettings();
            }));
        }

        /// <summary>
        /// Passing true includes inactive children, so loading-screen elements that are hidden get
        /// the scheme too.
        /// </summary>
        public void SetLoadingScreenColor(ColorSchemeData scheme)
        {
            var setters = GetComponentsInChildren<IUiMaterialSetter>(true);
            foreach (var setter in setters)
            {
                setter.SetMaterial(scheme);
            }
        }
        
        public void ApplicationQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// The result is the roaming application-data folder, then a fixed vendor folder, then
        /// Application.companyName, then the English app name. BigFish_CE uses the CE app-name term
        /// and adds a "CE" folder, and BigFish_SE adds "SE". Any other mode ends at the app name.
        /// </summary>
        public static string BuildAppDataPath(GameMode gameMode)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = Path.Combine(path, "DalvetraEntertainment");
            path = Path.Combine(path, Application.companyName);
            var appNameTerm = gameMode == GameMode.BigFish_CE ? "App_Name_CE" : "App_Name";
            var appName = LocalizationManager.GetTranslation(appNameTerm, false, overrideLanguage: "English");
            path = Path.Combine(path, appName);
            if (gameMode == GameMode.BigFish_CE)
            {
                path = Path.Combine(path, "CE");
            }
            else if (gameMode == GameMode.BigFish_SE)
            {
                path = Path.Combine(path, "SE");
            }

            return path;
        }
    }
}
