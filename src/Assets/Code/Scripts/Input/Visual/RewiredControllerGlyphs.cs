/*
 * Lets other code ask which glyph style to show for a joystick, identified by its hardware GUID,
 * through a static reference to one scene instance. Each configured entry pairs a Rewired
 * HardwareJoystickMap with a glyph type. A lookup returns the first entry whose map GUID matches.
 */
using System;
using UnityEngine;
using Rewired.Data.Mapping;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    public class RewiredControllerGlyphs : MonoBehaviour
    {
        [System.Serializable]
        private class ControllerEntry
        {
            public string name = string.Empty;
            public HardwareJoystickMap joystick;
            public ControllerGlyphType glyphType;
        }

        [SerializeField]
        private ControllerEntry[] controllers;

        private static RewiredControllerGlyphs Instance;

        void Awake()
        {
            // A second instance only logs a warning; the instance that runs Awake last replaces
            // the static reference.
            if (Instance != null && Instance != this)
            {
                Debug.LogWarning("Multiple RewiredControllerGlyphs in scene. Please use only one RewiredControllerGlyphs behaviour.");
            }

            Instance = this;
        }

        public static ControllerGlyphType GetGlyphType(Guid joystickGuid)
        {
            // No instance in the scene, or no configured list, gives None instead of a guess.
            if (Instance == null) return ControllerGlyphType.None;

            if (Instance.controllers == null)
            {
                return ControllerGlyphType.None;
            }
                
            for (int i = 0; i < Instance.controllers.Length; i++)
            {
                // Entries that are null or have no joystick map are skipped rather than treated as
                // errors.
                if (Instance.controllers[i] == null) continue;
                if (Instance.controllers[i].joystick == null) continue;
                if (Instance.controllers[i].joystick.Guid != joystickGuid) continue;

                return Instance.controllers[i].glyphType;
            }

            // An unknown GUID is logged and then shown with XBox glyphs, unlike the None returned
            // when nothing is configured.
            Debug.LogWarning("glyph type not specified for joystickGuid " + joystickGuid);
            return ControllerGlyphType.XBox;
        }
    }
}
