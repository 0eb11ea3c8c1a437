using UI;
using UI.Options;
using UnityEngine;
using Puzzles;

namespace General
{
    //track device tilt changes and forward them to the fade manager
    public class ScreenManager : MonoBehaviour
    {
        //fade controller must also be notified of device tilt changes
        [SerializeField]
        private FadeManager fadeManager = null;

        //device tilt value, default is landscape left
        private static ScreenOrientation deviceTilt = ScreenOrientation.LandscapeLeft;

        //publically accessible value of device tilt
        public static ScreenOrientation DeviceTilt { get { return deviceTilt; } }

        //true if the screen orientation is portrait
        public static bool IsDeviceTiltPortrait { get { return deviceTilt != ScreenOrientation.LandscapeLeft && deviceTilt != ScreenOrientation.LandscapeRight; } }

        //true if the screen orientation is landscape
        public static bool IsDeviceTiltLandscape { get { return !IsDeviceTiltPortrait; } }

        //device tilt as mathematically positive angle (0 is optimum portrait, 90 is landscape right, etc)
        public static float DeviceTiltAsAngle
        {
            get
            {
                // ComputeTilt only produces Portrait or LandscapeLeft, so only 0 or 270 come back
                // in practice; any other value falls to 0 through default.
                switch (deviceTilt)
                {
                    default:
                    case ScreenOrientation.Portrait: return 0;
                    case ScreenOrientation.LandscapeRight: return 90;
                    case ScreenOrientation.PortraitUpsideDown: return 180;
                    case ScreenOrientation.LandscapeLeft: return 270;
                }
            }
        }

        //last time device tilt was changed
        private static float lastDeviceTiltChange = float.MinValue;

        //last time device tilt was changed
        public static float LastDeviceTiltChange { get { return lastDeviceTiltChange; } }

        private void Awake()
        {
            //setup rotation lock and perform first guess at device tilt
            HandleRotationLock();
            // Computing the tilt here makes the first Update see no change, so launch does not
            // trigger a tilt fade.
            ComputeTilt();
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
                HandleRotationLock();
        }

        //track device tilt changes
        private void Update()
        {
            //track previous device tilt
            ScreenOrientation previousDeviceTilt = deviceTilt;
            // Compared with the previous value so only an actual change stamps the time and
            // notifies the fade manager.
            ComputeTilt();

            //test for device tilt change
            if (previousDeviceTilt != deviceTilt)
            {
                //store time of last device tilt change
                lastDeviceTiltChange = Time.time;

                //notify fade controller on apparent device tilt change
                if (fadeManager != null)
                    fadeManager.AdaptToOrientationChange();
            }
        }

        //compute device tilt (smaller width than height => portrait, smaller height than width => landscape)
        private void ComputeTilt()
        {
            // A square screen counts as portrait; LandscapeRight and PortraitUpsideDown are never
            // produced.
            deviceTilt = Screen.width <= Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
        }

        //lock rotation according to device preconfiguration
        private void HandleRotationLock()
        {
        }
    }
}
