/*
 * Game-wide settings held by GameManager. LoadExternalConfig may override some of them at
 * start-up.
 */
using System;

namespace _Project._Scripts.Core
{
    [Serializable]
    public class GameConfig
    {
        public bool CheatsEnabled;
        public GameMode Mode;
        public bool ForceSingleLang;
        public string Copyright;
        public string DefaultLangCode = "EN";
    }
}
