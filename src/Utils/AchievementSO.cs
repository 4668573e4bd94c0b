/*
 * Asset data for one achievement: unlocked and locked sprites, the counted data type it tracks and
 * the count that unlocks it.
 */
using UnityEngine;

namespace _Project._Scripts.Utils
{
    [CreateAssetMenu(fileName = "Achievement", menuName = "Hidden Aliens/Achievement asset")]
    public class AchievementSO : ScriptableObject
    {
        public Sprite Sprite;
        public Sprite LockedSprite;
        public AchCountableData CountableDataType;
        public int CountToUnlock = 1;
    }
}
