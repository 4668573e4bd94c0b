/*
 * Asset holding an ordered list of achievement assets, creatable from the Hidden Aliens asset
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Utils
{
    [CreateAssetMenu(fileName = "AchievementsList", menuName = "Hidden Aliens/AchievementsList asset")]
    public class AchievementsListSO : ScriptableObject
    {
        public List<AchievementSO> Achievements;
    }
}
