/*
 * Pooled note whose Execute hands itself to OnNoteCollected, which the spawner assigns; the
 * callback must be set before Execute runs.
 */
using _Project._Scripts.Gameplay.ActivationResults;
using UnityEngine;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class RockBandNote : AbstractActivationResult
    {
        public float DistanceMoved { get; set; }

        public NoteCollectedDelegate OnNoteCollected;
        public override void Execute()
        {
            OnNoteCollected.Invoke(this);

        }
    }
}
