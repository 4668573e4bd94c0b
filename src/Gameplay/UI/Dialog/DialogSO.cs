/*
 * Data for a dialog asset: an ordered list of statements. Each statement names a speaker, a text
 * key and an optional text delay, and, for each animated element prefab, lists the transitions to
 * run and whether to hide the element after the player clicks on.
 */
using System;
using System.Collections.Generic;
using _Project._Scripts.Utils;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI.Dialog
{
    [CreateAssetMenu(fileName = "DialogData", menuName = "Hidden Aliens/New Dialog Data")]
    public class DialogSO : ScriptableObject
    {
        /// <summary>
        /// Played in list order by DialogController; a skip stops after the current statement.
        /// </summary>
        public List<DialogStatement> Statements;
    }

    [Serializable]
    public class DialogStatement
    {
        public string TranslationKey;
        public CharacterType CharacterTypeSpeaking;
        [SerializeField]
        public DialogElementToTransitionsListDict AnimatedElements;
        /// <summary>
        /// Seconds to wait after the transitions start before the text is shown; zero or less shows
        /// it at once.
        /// </summary>
        public float ShowTextDelay;
    }

    [Serializable]
    public class DialogAnimatedElementTransition
    {
        public AnimatedElementTransitionType Type = AnimatedElementTransitionType.Move;
        public float Delay;
        public string AnimationName;
        /// <summary>
        /// Fraction of the animation area's width; MovePositionY is a fraction of its height and
        /// may reach three times that height.
        /// </summary>
        [Range(0f, 1f)]
        public float MovePositionX;
        [Range(0f, 3f)]
        public float MovePositionY;
        /// <summary>
        /// Seconds for a move; used only when the element is already visible.
        /// </summary>
        public float MoveDuration;
        public bool HighlightEnabled;
    }
    
    [Serializable]
    public class TransitionsList
    {
        /// <summary>
        /// When true, the element is hidden after the player advances past the statement, but not
        /// when the dialog is skipped.
        /// </summary>
        public bool Autohide;
        public List<DialogAnimatedElementTransition> Transitions;
    }
    
    /// <summary>
    /// Keys are element prefabs; the controller matches each key to its spawned copy by GameObject
    /// name.
    /// </summary>
    [Serializable]
    public class DialogElementToTransitionsListDict : UnitySerializedDictionary<DialogAnimatedElement, TransitionsList>
    {
    }
}
