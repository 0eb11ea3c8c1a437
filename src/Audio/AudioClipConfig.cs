using UnityEngine;

namespace Audio
{
    //store an audio clip together with its volume scale
    [System.Serializable]
    public class AudioClipConfig
    {
        //audio clip
        [SerializeField]
        private AudioClip clip = null;

        //volume scale from 0 to 1 of this one only
        [SerializeField]
        [Range(0f, 1f)]
        private float volumeScale = 1f;

        //audio clip
        public AudioClip Clip { get { return clip; } }

        //volume scale from 0 to 1 of this one only
        public float VolumeScale { get { return volumeScale; } }
    }
}
