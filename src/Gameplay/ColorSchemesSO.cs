/*
 * Serializable asset data: a list of pairs, each holding a default and a night color scheme, where
 * a scheme bundles three materials and a camera background color. It can be created from the
 * editor's asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay
{
    [CreateAssetMenu(fileName = "ColorSchemes", menuName = "Hidden Aliens/New Schemes Data")]
    public class ColorSchemesSO : ScriptableObject
    {
        public static readonly string AlternativeColorTag = "use-additional-material";

        public List<ColorSchemePair> ColorSchemes_;
    }

    [Serializable]
    public class ColorSchemePair
    {
        public ColorSchemeData DefaultScheme;
        public ColorSchemeData NightScheme;
    }
    
    [Serializable]
    public class ColorSchemeData
    {
        public Material Material;
        public Material Material2;
        public Material MaterialWithStencil;
        public Color CameraBgColor;
    }    
}
