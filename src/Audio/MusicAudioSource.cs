using UnityEngine;

namespace Audio
{
    //plays the looping background music: the game song, or the credits song while the credits screen is shown
    public class MusicAudioSource : MonoBehaviour
    {
        //AudioSource
        [SerializeField]
        private AudioSource audioSource = null;

        //song that loops while puzzles are played
        [SerializeField]
        private AudioClip gameSong = null;

        //song that loops while the credits screen is shown
        [SerializeField]
        private AudioClip creditsSong = null;

        //true iff the credits song rather than the game song should be playing
        private bool shouldPlayCreditsSong = false;

        //switches to the credits song (true) or back to the game song (false), setting the current value again does nothing
        public bool ShouldPlayCreditsSong
        {
            get { return shouldPlayCreditsSong; }
            set
            {
                if (shouldPlayCreditsSong != value)
                {
                    shouldPlayCreditsSong = value;
                    PlayCurrentSong();
                }
            }
        }

        //start with the game song
        private void Start()
        {
            PlayCurrentSong();
        }

        //make the audio source loop the song that should be playing (does not restart it if it is already playing)
        private void PlayCurrentSong()
        {
            // With no source, switching songs only changes the flag.
            if (audioSource == null)
                return;

            AudioClip song = shouldPlayCreditsSong ? creditsSong : gameSong;

            // The same song already playing is left alone, so it does not restart from the
            // beginning.
            if (audioSource.clip == song && audioSource.isPlaying)
                return;

            // Stopping first means a null song leaves the source silent instead of playing the
            // previous clip.
            audioSource.Stop();
            audioSource.clip = song;
            audioSource.loop = true;

            if (song != null)
                audioSource.Play();
        }
    }
}
