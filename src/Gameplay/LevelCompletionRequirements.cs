/*
 * Decides whether a level is complete using the first rule that has entries: all required sets
 * complete, else all required objects found, else at least MinObjectsCount findables found in the
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace _Project._Scripts.Gameplay
{
    [Serializable]
    public class LevelCompletionRequirements
    {
        public int MinObjectsCount;
        public List<FindableObject> RequiredObjects;
        public List<FindableSet> RequiredSets;

        public bool Check(LevelController levelController)
        {
            if (RequiredSets.Count > 0)
                return RequiredSets.All(s => s.IsComplete);

            if (RequiredObjects.Count > 0)
                return RequiredObjects.All(o => o.IsFound);

            return levelController.AllFindableObjects.Count(o => o.IsFound) >= MinObjectsCount;
        }
    }
}
