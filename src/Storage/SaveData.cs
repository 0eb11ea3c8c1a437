/*
 * Holds overall progress, namely the highest completed puzzle, the accumulated play time and
 * whether the ending credits were seen, in one static instance that follows the same load,
 * dirty-flag and save cycle as LocalData. It can also be exported as ciphered bytes, and another
 * instance can be merged in through PickBestSaveData, which keeps whichever side shows more
 * progress. Every path that brings data in passes it through SanitizeSaveData.
 */
using UnityEngine;

using Utilities;

namespace Storage
{
    /// <summary>
    /// The main savegame data that can be synced and restored across different devices through the cloud.
    /// </summary>
    [System.Serializable]
    public sealed class SaveData
    {
        /// <summary>
        /// -1 means no puzzle has been completed; neither the setter nor the sanitizer lets it go
        /// lower.
        /// </summary>
        [SerializeField] private int highestPuzzleCompleted = -1;
        /// <summary>
        /// Accumulated from frame times by StorageManager.Update through IncreaseTotalPlayTime.
        /// </summary>
        [SerializeField] private double totalPlayTime = 0;
        [SerializeField] private bool hasViewedEndingCredits = false;

        private const string dataFileName = "/data_save.pgs";
        /// <summary>
        /// The single live instance; Initialize and MergeExternalSaveDataWithLocalData replace it.
        /// </summary>
        private static SaveData data = new SaveData();

        private static bool hasLoaded = false;
        private static bool isDirty = false;
        
        public static int HighestPuzzleCompleted
        {
            get
            {
                return data.highestPuzzleCompleted;
            }
            set
            {
                // Values below -1 are stored as -1, and isDirty is raised only when the result
                // differs.
                StorageUtilities.UpdateValue(ref data.highestPuzzleCompleted, Mathf.Max(-1, value), ref isDirty);
            }
        }
        
        /// <summary>
        /// Read-only; the only way to change it is IncreaseTotalPlayTime.
        /// </summary>
        public static double TotalPlayTime
        {
            get
            {
                return data.totalPlayTime;
            }
        }

        public static bool HasViewedEndingCredits
        {
            get
            {
                return data.hasViewedEndingCredits;
            }
            set
            {
                StorageUtilities.UpdateValue(ref data.hasViewedEndingCredits, value, ref isDirty);
            }
        }


        public static void Initialize()
        {
            if (hasLoaded == false)
            {
                // Missing or unreadable files give a default instance.
                data = StorageUtilities.LoadFromFile<SaveData>(dataFileName, useDecipher: true);
                // Clamps the loaded values to the ranges the setters enforce.
                SanitizeSaveData(data);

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
        /// Public and null-tolerant so that instances coming from elsewhere can be clamped the same
        /// way.
        /// </summary>
        public static void SanitizeSaveData(SaveData toSanitize)
        {
            if (toSanitize != null)
            {
                toSanitize.highestPuzzleCompleted = Mathf.Max(-1, toSanitize.highestPuzzleCompleted);
                // Negative totals read from a file become 0.
                toSanitize.totalPlayTime = DoubleUtils.Clamp(toSanitize.totalPlayTime, 0.0, double.MaxValue);
            }
        }

        public static void IncreaseTotalPlayTime(double toIncrease)
        {
            // Only ever grows: with a total of 10 and an increment of -3, the clamped sum is 7, so
            // Max keeps 10; a sum past double.MaxValue is clamped to double.MaxValue.
            data.totalPlayTime = System.Math.Max(data.totalPlayTime, DoubleUtils.Clamp(data.totalPlayTime + toIncrease, 0.0, double.MaxValue));
            // Raised on every call, so while play time ticks each frame the next disk store always
            // writes this file.
            isDirty = true;
        }
        

        public static byte[] GetSavegameAsBytes()
        {
            // Same JSON, UTF-8 and XOR steps as the file save, returned in memory instead; an
            // empty array on failure.
            return StorageUtilities.ConvertToBytes(data, useCipher: true, prettyPrint: false);
        }
        
        public static void MergeExternalSaveDataWithLocalData(SaveData externalData)
        {
            // The result may be either instance or the external one itself.
            data = PickBestSaveData(data, externalData);
            // The external data may hold out-of-range values, so the winner is clamped again.
            SanitizeSaveData(data);
        }

        /// <summary>
        /// Nulls are handled as in LocalData. Otherwise comparison goes by highest puzzle, then
        /// play time, then the credits flag; e.g. equal puzzles 4 and 4 with times 100 and 250
        /// return b, and a full tie where a has not seen the credits returns b.
        /// </summary>
        public static SaveData PickBestSaveData(SaveData a, SaveData b)
        {
            if(a == null)
            {
                return b == null ? new SaveData() : b;
            }
            else if(b == null)
            {
                return a;
            }

            //Local or remote, a value that is higher will be more desirable:
            if (a.highestPuzzleCompleted != b.highestPuzzleCompleted)
                return a.highestPuzzleCompleted < b.highestPuzzleCompleted ? b : a;

            if (a.totalPlayTime != b.totalPlayTime)
                return a.totalPlayTime < b.totalPlayTime ? b : a;

            return a.hasViewedEndingCredits ? a : b;
        }
    }
}
