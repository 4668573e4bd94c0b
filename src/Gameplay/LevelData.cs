/*
 * Asset holding one LevelData entry per level; LevelController reads index 0 as level 1 when
 * comparing saved collectables against CollectablesCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay
{
    [CreateAssetMenu(fileName = "LevelsData", menuName = "Hidden Aliens/New Levels Data")]
    public class LevelsDataSO : ScriptableObject
    {
        public List<LevelData> LevelsData;
    }

    [Serializable]
    public class LevelData
    {
        public int ObjectsCount;
        public int CollectablesCount;
        public int DefaultColorSchemeIndex;
    }
}
