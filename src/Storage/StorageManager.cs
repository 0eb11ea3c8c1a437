/*
 * Runs persistence for the scene. On Awake it loads the save, local and theme data, applies the
 * stored volumes, starts the services and subscribes to puzzle completion. TriggerSave first
 * copies the current puzzle state into the static data classes and, when asked, writes all three
 * to disk; focus loss, pause, quit, completed puzzles and loaded puzzles decide whether that write
 * happens now or waits. Each frame adds elapsed time to the play time and, once shortly after
 * start, reapplies the sound settings. Volumes flow from LocalData into the audio mixer and the
 * global AudioListener.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

using General;
using Player;
using Puzzles;
using Services;
using Utilities;

namespace Storage
{
    /// <summary>
    /// Global repository for savegame data such as puzzle progress, accumulated play time, volume, input settings, etc.
    /// </summary>
    public class StorageManager : MonoBehaviour
    {
        [SerializeField] private PlayManager playManager = default;
        [SerializeField] private SolutionManager solutionManager = default;
        [SerializeField] private AchievementsManager achievementsManager=default;
        [SerializeField] private AudioMixer audioMixer = default;
        [SerializeField] private ColorConfiguration[] builtInColorConfigs = new ColorConfiguration[0];

        /// <summary>
        /// Minimum gap, in unscaled seconds, between disk stores requested by OnPuzzleLoaded.
        /// </summary>
        public const float recommendedMinimumTimeBetweenStoresToDisk = 180.0f; //3 minutes

        /// <summary>
        /// Must match exposed parameter names in the assigned AudioMixer for SetFloat to take
        /// effect.
        /// </summary>
        private const string musicVolumeParameter = "MusicVolume";
        private const string effectsVolumeParameter = "EffectsVolume";

        /// <summary>
        /// Seconds of real time after Start before Update reapplies the sound settings once.
        /// </summary>
        private const float waitUntilSoundSettingIsReapplied = 0.5f;
        private bool reappliedSoundSetting;
        /// <summary>
        /// Set by a disk store and cleared by every Update, so a pause that arrives right after a
        /// store, with no frame in between, does not write again.
        /// </summary>
        private bool noUpdatesSinceLastStoreToDisk;

        private float startTime;

        /// <summary>
        /// Kept in 0..1 and multiplied into AudioListener.volume on top of the mute check.
        /// </summary>
        private static float _audioListenerVolumeMultiplier = 1.0f;

        /// <summary>
        /// Time.unscaledTime of the last disk store; 0 until the first one.
        /// </summary>
        public static float LastStoreToDisk { get; private set; }

        //Note: The multiplier was introduced to handle a situation where the audio listener
        //must be temporarily muted regardless of the storage volume.
        public static float AudioListenerVolumeMultiplier
        {
            get
            {
                return _audioListenerVolumeMultiplier;
            }
            set
            {
                // Clamped to 0..1 and applied to the listener at once.
                _audioListenerVolumeMultiplier = Mathf.Clamp01(value);
                UpdateAudioListenerVolume();
            }
        }

        //Monobehaviour's methods
        private void Awake()
        {
            // The data must be loaded before ApplyCurrentSoundSettings below reads the LocalData
            // volumes.
            SaveData.Initialize();
            LocalData.Initialize();
            ThemesData.Initialize(builtInColorConfigs);
            ApplyCurrentSoundSettings();
            ServicesManager.StartupServices();

            // Removed again in OnDestroy.
            solutionManager.OnPuzzleCompleted += OnPuzzleCompletedHandler;
        }
        
        private void Start()
        {
            // Real time, so the reapply delay in Update ignores Time.timeScale.
            startTime = Time.realtimeSinceStartup;
        }

        private void OnDestroy()
        {
            if(solutionManager != null)
                solutionManager.OnPuzzleCompleted -= OnPuzzleCompletedHandler;
            
            ServicesManager.ShutdownServices();
        }

        private void OnApplicationFocus(bool focus)
        {
            // Regaining focus reapplies the stored volumes.
            if (focus)
                ApplyCurrentSoundSettings();

            // Losing focus always stores to disk.
            if (focus == false)
                TriggerSave(storeToDiskImmediately: true);
        }

        private void OnApplicationPause(bool paused)
        {
            // Skips the store when one already happened and no frame has run since.
            if (paused && !noUpdatesSinceLastStoreToDisk)
                TriggerSave(storeToDiskImmediately: true);
        }

        private void OnApplicationQuit()
        {
            // The final store before the application exits.
            TriggerSave(storeToDiskImmediately: true);
        }

        private void Update()
        {
            // Any frame since the last store makes a later pause store again.
            noUpdatesSinceLastStoreToDisk = false;

            // Time.deltaTime follows Time.timeScale, so play time advances with game time rather
            // than real time.
            SaveData.IncreaseTotalPlayTime(Time.deltaTime);

            //This is necessary because, under Windows, the volume setting must be
            //reapplied after the sounds start playing (some sounds may not take it into account otherwise).
            if (reappliedSoundSetting == false && (Time.realtimeSinceStartup - startTime) > waitUntilSoundSettingIsReapplied)
            {
                ApplyCurrentSoundSettings();
                // Done once per component instance.
                reappliedSoundSetting = true;
            }
        }

        public void ApplyCurrentSoundSettings()
        {
            UpdateAudioListenerVolume();
            // The mixer parameters take decibels, so the stored amplitudes are converted first.
            audioMixer.SetFloat(musicVolumeParameter, GeneralUtilities.AmplitudeToDecibels(LocalData.MusicVolume));
            audioMixer.SetFloat(effectsVolumeParameter, GeneralUtilities.AmplitudeToDecibels(LocalData.EffectsVolume));
        }

        /// <summary>
        /// Sets the listener to 0 only when both stored volumes are at the 0.0001 floor; otherwise
        /// it gets the multiplier, e.g. 0.5 with either volume above the floor.
        /// </summary>
        private static void UpdateAudioListenerVolume()
        {
            //Since the audioMixer doesn't affect the global listener,
            //the total volume must be set on it too when the user is muting the music or effects.
            AudioListener.volume = AudioListenerVolumeMultiplier * (LocalData.MusicVolume <= 0.0001f && LocalData.EffectsVolume <= 0.0001f ? 0 : 1);
        }
        
        //External data update methods
        private void OnPuzzleCompletedHandler(object sender, EventArgs e)
        {
            // Completion only updates the data in memory; the disk is written on a later store.
            TriggerSave(storeToDiskImmediately: false);
        }

        public void OnPuzzleLoaded(bool prohibitStoringToDiskAndCloudSync, bool isRestart)
        {
            // Writes to disk only if allowed and enough time has passed, e.g. last store at 100
            // and now 250 gives 150 < 180, so only memory is updated.
            TriggerSave(!prohibitStoringToDiskAndCloudSync && (Time.unscaledTime - LastStoreToDisk >= recommendedMinimumTimeBetweenStoresToDisk));
        }

        /// <summary>
        /// Each SaveToStorage writes only if its data was loaded and is dirty.
        /// </summary>
        public void TriggerSave(bool storeToDiskImmediately)
        {
            // Always runs, so memory holds the current puzzle state whether or not the disk is
            // written.
            UpdatePuzzleData();
       
            if(storeToDiskImmediately)
            {
                SaveData.SaveToStorage();
                LocalData.SaveToStorage();
                ThemesData.SaveToStorage();

                LastStoreToDisk = Time.unscaledTime;
                // Both are set even when no file actually changed.
                noUpdatesSinceLastStoreToDisk = true;
            }
        }
        
        private void UpdatePuzzleData()
        {
            // Does nothing unless a puzzle is loaded with a valid index.
            if (playManager.CurrentPuzzle != null && playManager.CurrentPuzzleIndex != -1)
            {
                //Store the current progress and the highest player's progress as well.
                if (solutionManager.GetCompletionPercentage(includePotentialPipes: false) < 100)
                {
                    // Unfinished puzzle: remember it and its partial progress for the next launch.
                    LocalData.PuzzleToPlayOnLaunch = playManager.CurrentPuzzleIndex;
                    LocalData.SetPuzzleToPlayAsString(playManager.CurrentPuzzle.ToString());
                    LocalData.SetPuzzleProgressOnLaunch(solutionManager.GetProgressForSaving());
                }
                else //Completed!
                {
                    PuzzlePack puzzlePack = playManager.Puzzles;

                    // Max keeps the record when an earlier puzzle is replayed.
                    SaveData.HighestPuzzleCompleted = Mathf.Max(SaveData.HighestPuzzleCompleted, playManager.CurrentPuzzleIndex);
                    int puzzleToPlayOnLaunch = playManager.CurrentPuzzleIndex + 1;

                    // Wraps to the first puzzle past the end or with no pack, e.g. index 9 in a
                    // pack of 10 gives 10, which becomes 0.
                    if (puzzlePack == null || puzzlePack.Count <= 0 || puzzleToPlayOnLaunch >= puzzlePack.Count)
                        puzzleToPlayOnLaunch = 0;

                    LocalData.PuzzleToPlayOnLaunch = puzzleToPlayOnLaunch;
                    // Resume data is cleared because the next launch starts a fresh puzzle.
                    LocalData.SetPuzzleToPlayAsString(null);
                    LocalData.SetPuzzleProgressOnLaunch(null);
                }
            }
        }
    }
}
