/*
 * Keeps device-only settings and the resume point for the next launch in one static instance,
 * which Initialize reads from a ciphered JSON file and SaveToStorage writes back. Property setters
 * and Set methods change that instance and raise isDirty, so a save writes the file only after
 * something changed. Setters that go through UpdateValue raise the flag only when the stored value
 * really differs. Until Initialize has run, the getters return field defaults and SaveToStorage
 * does nothing. PickBestLocalData chooses between two instances by their launch puzzle index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

using Puzzles;
using Utilities;

namespace Storage
{
    /// <summary>
    /// Data that may be saved between sessions but that is not subject
    /// to cloud storage.
    /// </summary>
    [System.Serializable]
    public sealed class LocalData
    {
        /// <summary>
        /// Volumes are amplitudes kept between 0.0001 and 1 by the setters and SanitizeValues;
        /// 0.0001 is the level StorageManager treats as muted when both volumes sit there.
        /// </summary>
        [SerializeField] private float musicVolume = 1.0f;
        [SerializeField] private float effectsVolume = 1.0f;        
        [SerializeField] private bool autoMouseDrag = false;
        /// <summary>
        /// Kept between VisualConstants.cameraMinSizeMinValue and cameraMinSizeMaxValue by the
        /// setter and by SanitizeValues.
        /// </summary>
        [SerializeField] private float cameraMinSize = VisualConstants.cameraMinSizeDefaultValue;
        [SerializeField] private bool authenticatedToSocialOnce = false;
        /// <summary>
        /// Index of the puzzle to open on the next launch; never stored below 0.
        /// </summary>
        [SerializeField] private int puzzleToPlayOnLaunch = 0;
        /// <summary>
        /// Text form of the unfinished puzzle together with its progress below; StorageManager
        /// resets both to empty once that puzzle is completed.
        /// </summary>
        [SerializeField] private string puzzleToPlayAsString = string.Empty;
        [SerializeField] private DirectionUtilities.Direction[] puzzleProgressOnLaunch = new DirectionUtilities.Direction[0];

        /// <summary>
        /// Starts with a slash because StorageUtilities appends it directly to
        /// Application.persistentDataPath.
        /// </summary>
        private const string dataFileName = "/data_local.pgs";
        /// <summary>
        /// The single live instance; Initialize replaces it with the loaded one, so earlier writes
        /// to the default instance are lost on first load.
        /// </summary>
        private static LocalData data = new LocalData();

        /// <summary>
        /// Set once by Initialize; guards both reloading and saving.
        /// </summary>
        private static bool hasLoaded = false;
        /// <summary>
        /// Raised by any change and cleared only after a successful file write.
        /// </summary>
        private static bool isDirty = false;

        public static float MusicVolume
        {
            get
            {
                return data.musicVolume;
            }
            set
            {
                // Clamps before comparing: 1.5 is stored as 1.0 and 0 as 0.0001, and isDirty is
                // raised only if that clamped result differs from the stored value.
                StorageUtilities.UpdateValue(ref data.musicVolume, Mathf.Clamp(value, 0.0001f, 1.0f), ref isDirty);
            }
        }

        public static float EffectsVolume
        {
            get
            {
                return data.effectsVolume;
            }
            set
            {
                StorageUtilities.UpdateValue(ref data.effectsVolume, Mathf.Clamp(value, 0.0001f, 1.0f), ref isDirty);
            }
        }

        public static bool AutoMouseDrag
        {
            get
            {
                return data.autoMouseDrag;
            }
            set
            {
                StorageUtilities.UpdateValue(ref data.autoMouseDrag, value, ref isDirty);
            }
        }

        public static float CameraMinSize
        {
            get
            {
                return data.cameraMinSize;
            }
            set
            {
                // Out-of-range sizes are clamped to the VisualConstants bounds before the change
                // check.
                StorageUtilities.UpdateValue(ref data.cameraMinSize, Mathf.Clamp(value, VisualConstants.cameraMinSizeMinValue, VisualConstants.cameraMinSizeMaxValue), ref isDirty);
            }
        }

        public static bool AuthenticatedToSocialOnce
        {
            get
            {
                return data.authenticatedToSocialOnce;
            }
            set
            {
                StorageUtilities.UpdateValue(ref data.authenticatedToSocialOnce, value, ref isDirty);
            }
        }

        public static int PuzzleToPlayOnLaunch
        {
            get
            {
                return data.puzzleToPlayOnLaunch;
            }
            set
            {
                // Negative indices are stored as 0.
                StorageUtilities.UpdateValue(ref data.puzzleToPlayOnLaunch, Mathf.Max(0, value), ref isDirty);
            }
        }


        public static void Initialize()
        {
            if (hasLoaded == false)
            {
                // A missing or unreadable file yields a fresh instance, so absent fields keep
                // their defaults.
                data = StorageUtilities.LoadFromFile<LocalData>(dataFileName, useDecipher: true);
                // The file may hold values outside the ranges the setters enforce, so they are
                // clamped once after loading.
                SanitizeValues();
                
                // Set after loading so later calls never reload and overwrite values changed in
                // memory.
                hasLoaded = true;
            }
        }

        public static void SaveToStorage()
        {
            if (hasLoaded)
            {
                StorageUtilities.SaveToFileIfDirty(data, dataFileName, ref isDirty, useCipher: true, prettyPrint: false);
            }
        }
        
        /// <summary>
        /// Repeats the setters' clamps on the loaded instance; string and direction fields are left
        /// as loaded.
        /// </summary>
        private static void SanitizeValues()
        {
            data.musicVolume = Mathf.Clamp(data.musicVolume, 0.0001f, 1.0f);
            data.effectsVolume = Mathf.Clamp(data.effectsVolume, 0.0001f, 1.0f);
            data.cameraMinSize = Mathf.Clamp(data.cameraMinSize, VisualConstants.cameraMinSizeMinValue, VisualConstants.cameraMinSizeMaxValue);
            data.puzzleToPlayOnLaunch = Mathf.Max(0, data.puzzleToPlayOnLaunch);
        }

        public static string GetPuzzleToPlayAsString()
        {
            return data.puzzleToPlayAsString;
        }

        public static void SetPuzzleToPlayAsString(string puzzleStr)
        {
            // Null is stored as an empty string, and isDirty is raised even when the text is
            // unchanged, unlike the setters that use UpdateValue.
            data.puzzleToPlayAsString = puzzleStr == null ? string.Empty : puzzleStr;
            isDirty = true;
        }

        public static ReadOnlyCollection<DirectionUtilities.Direction> GetPuzzleProgressOnLaunch()
        {
            // Wraps the stored array without copying; because SetPuzzleProgressOnLaunch assigns a
            // new array, a wrapper obtained earlier keeps showing the old contents.
            return data.puzzleProgressOnLaunch == null ? null : Array.AsReadOnly(data.puzzleProgressOnLaunch);
        }

        public static void SetPuzzleProgressOnLaunch(ICollection<DirectionUtilities.Direction> progress)
        {
            if (progress == null)
            {
                // Null clears the progress to an empty array rather than storing null.
                data.puzzleProgressOnLaunch = new DirectionUtilities.Direction[0];
            }
            else
            {
                // Copies into a new array, so later changes to the caller's collection do not
                // reach the stored data.
                data.puzzleProgressOnLaunch = new DirectionUtilities.Direction[progress.Count];
                progress.CopyTo(data.puzzleProgressOnLaunch, 0);
            }

            isDirty = true;
        }


        /// <summary>
        /// A null side loses to the other, and two nulls give a default instance; otherwise the
        /// higher puzzleToPlayOnLaunch wins, with ties going to a, e.g. a=3 and b=5 returns b.
        /// </summary>
        public static LocalData PickBestLocalData(LocalData a, LocalData b)
        {
            if (a == null)
            {
                return b == null ? new LocalData() : b;
            }
            else if(b == null)
            {
                return a;
            }

            if (a.puzzleToPlayOnLaunch < b.puzzleToPlayOnLaunch)
                return b;

            return a;
        }
    }
}
