/*
 * Holds the colors, a sprite and a skin name for the dark and bright themes as serializable data,
 * so the values are set in the Unity Inspector rather than in code. DarkScheme and BrightScheme
 * declare the same fields. Game.OnSchemeChanged reaches one of them through controller.scheme,
 * chosen by the environment's scheme, and applies its panel, text and pause-button colors.
 */
using System;
using UnityEngine;

namespace Telretor.Application
{
    /// <summary>
    /// A component, so both palettes live on a scene object that controller.scheme refers to.
    /// </summary>
    [Serializable]
    public class Scheme : MonoBehaviour
    {
        /// <summary>
        /// The dark palette. Its fields mirror BrightScheme, but the two are separate types, so
        /// callers branch on the scheme instead of holding either one through a shared type.
        /// </summary>
        [Serializable]
        public class DarkScheme
        {
            [Serializable]
            public class SchemeSprites
            {
                public Sprite ButtonScheme;
            }

            /// <summary>
            /// Game.OnSchemeChanged reads the panel top and bottom, place top and bottom, panel
            /// text and pause button colors from here.
            /// </summary>
            [Serializable]
            public class SchemeColors
            {
                public Color GamePanelTopColor;
                public Color GamePanelBottomColor;

                public Color GamePanelPlaceTopColor;

                public Color GamePanelPlaceBottomColor;

                public Color GamePanelTextColor;

                public Color ButtonPauseColor;
                public Color ButtonSchemeColor;

                public Color BackgroundColor;
                public Color BallColor;
                public Color BallTrailColor;
                public Color BonusBallColor;

                public Color ShapesDestroyDecorationColor;

                public Color ControlColor;

                public Color TextPlusColor;
            }

            [Serializable]
            public class SchemeSkins
            {
                public string TutorialSkin;
            }

            public float staturation;

            public float value;

            public float staturationCorrected;

            public float valueCorrected;

            /// <summary>
            /// Created inline so Sprites, Colors and Skins are not null on a fresh instance.
            /// </summary>
            public SchemeSprites Sprites = new SchemeSprites();
            public SchemeColors Colors = new SchemeColors();
            public SchemeSkins Skins = new SchemeSkins();
        }

        /// <summary>
        /// The same fields as DarkScheme, read when the environment scheme is BRIGHT.
        /// </summary>
        [Serializable]
        public class BrightScheme
        {
            [Serializable]
            public class SchemeSprites
            {
                public Sprite ButtonScheme;
            }

            [Serializable]
            public class SchemeColors
            {
                public Color GamePanelTopColor;
                public Color GamePanelBottomColor;

                public Color GamePanelPlaceTopColor;

                public Color GamePanelPlaceBottomColor;

                public Color GamePanelTextColor;

                public Color ButtonPauseColor;
                public Color ButtonSchemeColor;

                public Color BackgroundColor;
                public Color BallColor;
                public Color BallTrailColor;
                public Color BonusBallColor;

                public Color ShapesDestroyDecorationColor;

                public Color ControlColor;

                public Color TextPlusColor;
            }

            [Serializable]
            public class SchemeSkins
            {
                public string TutorialSkin;
            }

            public float staturation;

            public float value;

            public float staturationCorrected;

            public float valueCorrected;
            public SchemeSprites Sprites = new SchemeSprites();
            public SchemeColors Colors = new SchemeColors();
            public SchemeSkins Skins = new SchemeSkins();
        }

        /// <summary>
        /// Both palettes are created inline, so controller.scheme.Dark.Colors and Bright.Colors can
        /// be read without null checks.
        /// </summary>
        public DarkScheme Dark = new DarkScheme();

        public BrightScheme Bright = new BrightScheme();
    }
}
