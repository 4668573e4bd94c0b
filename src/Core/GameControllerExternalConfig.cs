/*
 * Shape of the optional settings JSON, parsed with JsonUtility. If the file can't be read or
 * parsed, GameManager uses a default-constructed instance instead.
 */
using System;
using UnityEngine;

namespace _Project._Scripts.Core
{
    [Serializable]
    public class GameControllerExternalConfig
    {
        public bool Cheats;
        public string Copyright;
        public string ForceSingleLangCode;

        public static GameControllerExternalConfig CreateFromJson(string jsonString)
        {
            return JsonUtility.FromJson<GameControllerExternalConfig>(jsonString);
        }

        public string[] Logos = new string[0];
        public string DefaultLangCode = "EN";
    }
}
