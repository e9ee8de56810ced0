/*
 * Holds per-difficulty tuning for three kinds of quick-time event (button mashing, single press,
 * circle aiming) and hands out copies by difficulty. The provider keeps one list per kind, seeded
 * with Easy, Normal and Hard entries, and registers itself with the ServiceLocator on Start. Each
 * getter returns a clone of the first entry matching the requested difficulty. When none matches
 * it logs a warning and falls back to the list's first entry, and when the list is empty it
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;


namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    /// <summary>
    /// Serializable so Unity can store these entries inside the provider's public lists and show
    /// them in the Inspector.
    /// </summary>
    [Serializable]
    public class QTEButtonMashDifficultySetting
    {
        public QTEStageDifficulty Difficulty;
        public float FailTime = 1f;
        public float PressesPerSecond = 1f;

        /// <summary>
        /// Arguments are the difficulty, fail time and presses per second; for example, the
        /// provider's Normal entry passes 1.5f and 1.5f.
        /// </summary>
        public QTEButtonMashDifficultySetting(QTEStageDifficulty difficulty, float failTime, float pressesPerSecond)
        {
            Difficulty = difficulty;
            FailTime = failTime;
            PressesPerSecond = pressesPerSecond;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, and the tuning fields are floats, so a caller can
        /// change its copy without altering the entry stored in the provider.
        /// </summary>
        public QTEButtonMashDifficultySetting Clone()
        {
            return MemberwiseClone() as QTEButtonMashDifficultySetting;
        }
    }

    [Serializable]
    public class QTESinglePressDifficultySetting
    {
        public QTEStageDifficulty Difficulty;

        public QTESinglePressDifficultySetting(QTEStageDifficulty difficulty)
        {
            Difficulty = difficulty;
        }

        public QTESinglePressDifficultySetting Clone()
        {
            return MemberwiseClone() as QTESinglePressDifficultySetting;
        }
    }

    [Serializable]
    public class QTECircleDifficultySetting
    {
        public QTEStageDifficulty Difficulty;

        /// <summary>
        /// The provider builds all three circle entries with only a difficulty, so Easy, Normal and
        /// Hard start with these identical values until changed in the Inspector.
        /// </summary>
        public float FailTime = 4f;
        public float FailRecoveryFactor = 1f;
        public float TargetRadiusInPixels = 64f;
        public float TargetSpeed = 64f;
        public float TargetSmoothTime = 0.5f;
        public float TargetAngleSmoothTime = 0.1f;
        public float AimSpeed = 92f;
        public float AimSmoothTime = 0.3f;

        public QTECircleDifficultySetting(QTEStageDifficulty difficulty)
        {
            Difficulty = difficulty;
        }

        public QTECircleDifficultySetting Clone()
        {
            return MemberwiseClone() as QTECircleDifficultySetting;
        }
    }

    public class QTEDifficultySettingsProvider : MonoBehaviour, IQTEDifficultySettingsProvider
    {
        /// <summary>
        /// These lists are public serialized fields, so values saved on the component replace these
        /// initializers; the entries here are only defaults for a newly added component.
        /// </summary>
        public List<QTEButtonMashDifficultySetting> ButtonMashDifficulties = new List<QTEButtonMashDifficultySetting>
        {
            new QTEButtonMashDifficultySetting(QTEStageDifficulty.Easy, 2f, 1f),
            new QTEButtonMashDifficultySetting(QTEStageDifficulty.Normal, 1.5f, 1.5f),
            new QTEButtonMashDifficultySetting(QTEStageDifficulty.Hard, 1f, 2f),
        };

        public List<QTESinglePressDifficultySetting> SinglePressDifficulties = new List<QTESinglePressDifficultySetting>
        {
            new QTESinglePressDifficultySetting(QTEStageDifficulty.Easy),
            new QTESinglePressDifficultySetting(QTEStageDifficulty.Normal),
            new QTESinglePressDifficultySetting(QTEStageDifficulty.Hard),
        };

        public List<QTECircleDifficultySetting> CircleDifficulties = new List<QTECircleDifficultySetting>
        {
            new QTECircleDifficultySetting(QTEStageDifficulty.Easy),
            new QTECircleDifficultySetting(QTEStageDifficulty.Normal),
            new QTECircleDifficultySetting(QTEStageDifficulty.Hard),
        };


        public void Start()
        {
            // Registration happens in Start, so lookups of IQTEDifficultySettingsProvider do not
            // find this component before its Start has run.
            ServiceLocator.Instance.RegisterInstance<IQTEDifficultySettingsProvider>(string.Empty, this);
        }

        public QTEButtonMashDifficultySetting GetQTEButtonMashDifficultySetting(QTEStageDifficulty difficulty)
        {
            // Linear scan in list order, so with duplicate difficulties the first one wins.
            // Returning a clone keeps callers from editing the shared entry.
            foreach (var s in ButtonMashDifficulties)
            {
                if (s.Difficulty == difficulty)
                {
                    return s.Clone();
                }
            }

            // Fallback example: asking for Hard when only Easy and Normal entries exist returns a
            // copy of the first entry after a warning.
            if (ButtonMashDifficulties.Any())
            {
                Debug.LogWarning("Did not find QTEButtonMashDifficultySetting for " + difficulty);
                return ButtonMashDifficulties.First().Clone();
            }

            Debug.LogWarning("Did not find any QTEButtonMashDifficultySetting");
            // With an empty list the caller receives null.
            return null;
        }

        /// <summary>
        /// Same lookup and fallback as the button-mash getter, over SinglePressDifficulties.
        /// </summary>
        public QTESinglePressDifficultySetting GetQTESinglePressDifficultySetting(QTEStageDifficulty difficulty)
        {
            foreach (var s in SinglePressDifficulties)
            {
                if (s.Difficulty == difficulty)
                {
                    return s.Clone();
                }
            }

            if (SinglePressDifficulties.Any())
            {
                Debug.LogWarning("Did not find QTESinglePressDifficultySetting for " + difficulty);
                return SinglePressDifficulties.First().Clone();
            }

            Debug.LogWarning("Did not find any QTESinglePressDifficultySetting");
            return null;
        }

        /// <summary>
        /// Same lookup and fallback again, over CircleDifficulties.
        /// </summary>
        public QTECircleDifficultySetting GetQTECircleDifficultySetting(QTEStageDifficulty difficulty)
        {
            foreach (var s in CircleDifficulties)
            {
                if (s.Difficulty == difficulty)
                {
                    return s.Clone();
                }
            }

            if (CircleDifficulties.Any())
            {
                Debug.LogWarning("Did not find QTECircleDifficultySetting for " + difficulty);
                return CircleDifficulties.First().Clone();
            }

            Debug.LogWarning("Did not find any QTECircleDifficultySetting");
            return null;
        }
    }
}
