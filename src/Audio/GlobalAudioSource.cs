using UnityEngine;

namespace Audio
{
    //triggers fire-and-forget playbacks of sound effects place on its object
    public class GlobalAudioSource : MonoBehaviour
    {
        //AudioSource
        [SerializeField]
        private AudioSource audioSource = null;

        #region Clips

        //sound effects
        //level counter sound
        [SerializeField]
        [Space]
        private AudioClipConfig levelCounterSound = null;

        //minimum time between playing one instance of the level counter sound and the next (no sound plays if the time is in between)
        //should be smaller than DigitSpinSize
        [SerializeField]
        [Range(0.001f, 10)]
        private float minTimeBetweenLevelCounterSounds = 0.05f;

        //time to suppress level counter sounds after flashing a button (provides a finish off sound in the end)
        [SerializeField]
        [Range(0f, 10)]
        private float timeToSuppressLevelCounterSoundsAfterFlashSound = 1.0f;

        //time input has to be pressed before the level counter sound loops (should be smaller or equal to NextPuzzleInput.InputHoldTime)
        [SerializeField]
        [Range(0f, 10)]
        private float pressDurationToLoopCounterSound = 3.0f;

        //sound to play when pressing the restart puzzle button
        [SerializeField]
        private AudioClipConfig restartPuzzleButtonSound = null;

        //sound to play when opening dropdown menu (or backing out from it, or confirming either one really)
        [SerializeField]
        private AudioClipConfig openMenuButtonSound = null;

        //sound to play when confirming action in dropdown menu
        [SerializeField]
        private AudioClipConfig backButtonSound = null;

        //sound to play when toggling dropdown menu settings other than open, close or back
        [SerializeField]
        private AudioClipConfig optionsRegularButtonSound = null;

        //minimum time between consecutive playings of options regular button sounds
        [SerializeField]
        [Range(0.001f, 10)]
        private float minTimeBetweenOptionsRegularButtonSounds = 0.05f;

        //sound to play when flashing next puzzle button
        [SerializeField]
        private AudioClipConfig nextPuzzleButtonFlashSound;

        //sound to play when puzzle is completed
        [SerializeField]
        private AudioClipConfig puzzleCompletedSound = null;

        //track random sounds when pressing on cell
        //sounds won't repeat within a chance of approximately 1/(cellPressSounds.Length - 1)
        [SerializeField]
        private AudioClipConfig[] cellPressSounds = new AudioClipConfig[0];

        //track last cell press sound index not to repeat it
        private int lastCellPressSound = 0;

        //keep track when level counter sounds were last played
        private float lastLevelCounterSound = float.MinValue;

        //keep track when options regular button sounds were last played
        private float lastOptionsRegularButtonSound = float.MinValue;

        //keep track when flash sound was last played
        private float lastFlashSound = float.MinValue;

        #endregion

        //time input has to be pressed before the level counter sound loops (should be smaller or equal to NextPuzzleInput.InputHoldTime)
        public float PressDurationToLoopCounterSound { get { return pressDurationToLoopCounterSound; } }

        //number of available cell press sounds
        public int CellPressSoundsCount { get { return cellPressSounds == null ? 0 : cellPressSounds.Length; } }

        //find index of cell press sound to not repeat again, random if there are two or more sounds available
        private void Awake()
        {
            // Random.Range with ints excludes the upper bound, so the start index lies in
            // 0..Length-1, and an empty array yields 0. Seeding it randomly keeps the first random
            // pick from always skipping sound 0.
            lastCellPressSound = cellPressSounds == null ? 0 : Random.Range(0, cellPressSounds.Length);
        }

        #region Play sounds

        //play one clip that doesn't loop, volume scale is amplitude scale of all sounds together (does nothing if null)
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            //play sound if not null
            if (clip != null)
                audioSource.PlayOneShot(clip, volumeScale);
        }

        //play one clip that doesn't loop as part of a config
        public void PlayOneShot(AudioClipConfig clipConfig)
        {
            //configures may not exist always
            if (clipConfig != null)
                PlayOneShot(clipConfig.Clip, clipConfig.VolumeScale);
        }

        //play level counter sound
        public void PlayLevelCounterSound(bool respectMinTimeBetweenConsecutiveSounds = true, bool respectSuppressionTimeAfterLastFlashSound = true)
        {
            //don't play level counter sounds too fast in a row
            if (!respectMinTimeBetweenConsecutiveSounds || Time.time - lastLevelCounterSound >= minTimeBetweenLevelCounterSounds)
            {
                //suppress level counter sounds after flashing a button (give it aw little boost at the end instead)
                if (!respectSuppressionTimeAfterLastFlashSound || Time.time - lastFlashSound >= timeToSuppressLevelCounterSoundsAfterFlashSound)
                {
                    // The timestamp is taken even when the config or clip is null, so the rate
                    // limit holds either way, and a suppressed call leaves it untouched. Example:
                    // with 0.05 s, calls at 1.00 and 1.03 play once; with a flash at 2.0 and 1.0 s
                    // suppression, calls before 3.0 stay silent. The float.MinValue start lets the
                    // very first call pass both checks.
                    lastLevelCounterSound = Time.time;
                    PlayOneShot(levelCounterSound);
                }
            }
        }

        //play button sound for restarting the current puzzle
        public void PlayRestartPuzzleButtonSound()
        {
            PlayOneShot(restartPuzzleButtonSound);
        }

        //play button sound for opening the options menu
        public void PlayOpenMenuButtonSound()
        {
            PlayOneShot(openMenuButtonSound);
        }

        //play button sound for going back from settings pages
        public void PlayBackButtonSound()
        {
            PlayOneShot(backButtonSound);
        }

        //play button sound for options menu settings that are neither changes of page nor going back to previous page
        public void PlayOptionsRegularButtonSound(bool respectMinTimeBetweenConsecutiveSounds = true)
        {
            //don't play this sound too fast
            if (!respectMinTimeBetweenConsecutiveSounds || Time.time - lastOptionsRegularButtonSound >= minTimeBetweenOptionsRegularButtonSounds)
            {
                // Recorded only when the sound passes the check, so a burst of calls plays at most
                // once per minTimeBetweenOptionsRegularButtonSounds.
                lastOptionsRegularButtonSound = Time.time;
                PlayOneShot(optionsRegularButtonSound);
            }
        }

        //play button sound for flashing the next puzzle button
        public void PlayNextPuzzleButtonFlashSound()
        {
            // Stamped before playing, so the level counter suppression window starts with every
            // flash call, even when no clip is assigned.
            lastFlashSound = Time.time;
            PlayOneShot(nextPuzzleButtonFlashSound);
        }

        //play sound which is played once a puzzle was solved
        public void PlayPuzzleCompletedSound()
        {
            PlayOneShot(puzzleCompletedSound);
        }

        //plays a cell press sound
        public void PlayCellPressSound(int index)
        {
            // Negative or out of range indices are ignored and leave the last index unchanged.
            if (cellPressSounds != null && index >= 0 && index < cellPressSounds.Length)
            {
                // Remembering an explicitly chosen index makes the next random pick avoid it as
                // well.
                lastCellPressSound = index;
                PlayOneShot(cellPressSounds[index]);
            }
        }

        //plays a random cell press sound that won't be the same as the last end with a probability of about 1/(cellPressSounds.Length - 1)
        public void PlayRandomCellPressSound()
        {
            if (cellPressSounds != null)
            {
                int soundsCount = cellPressSounds.Length;

                // With three or more sounds an offset of 1..soundsCount-1 is added, never 0, so
                // the last sound cannot repeat and every other one has chance 1/(soundsCount-1).
                // Example: 4 sounds, last 3, offset 2 gives (3+2)%4 = 1.
                if (soundsCount > 2)
                {
                    //exlude last sound from being played again, draw a random one from the set of all others instead
                    lastCellPressSound = (lastCellPressSound + Random.Range(1, soundsCount)) % soundsCount;
                    PlayOneShot(cellPressSounds[lastCellPressSound]);
                }
                else if (soundsCount > 0)
                {
                    //only one sound available - random is meaningless then
                    //two sounds available - play any, doesn't matter
                    lastCellPressSound = soundsCount < 2 ? 0 : Random.Range(0, 2);
                    // With two sounds either may repeat; Random.Range(0, 2) yields 0 or 1.
                    PlayOneShot(cellPressSounds[lastCellPressSound]);
                }
            }
        }

        #endregion
    }
}
