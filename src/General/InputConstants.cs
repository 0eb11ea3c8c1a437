namespace General
{
    //track shared input constants
    public class InputConstants
    {
        //string for name of cancel input button
        //should be unbound during the game world
        public const string CancelButton = "Cancel";

        //mouse button indices as used by Input.GetMouseButton
        public enum MouseButton
        {
            /// <summary>
            /// 0 is the primary button.
            /// </summary>
            Left = 0
        }
    }
}
