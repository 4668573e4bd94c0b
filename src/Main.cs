/*
 * Before the first scene loads, instantiates the GameManager prefab from Resources and keeps it
 * alive across scene changes.
 */
using UnityEngine;
namespace _Project._Scripts
{
    public class Main
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void LoadMain()
        {
            Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load("GameManager")) as GameObject);
        }
    }
}
