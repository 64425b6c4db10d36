/*
 * Holds one raw controller reading: buttons packed in one uint, two trigger values and two
 * thumbstick axis pairs.
 */
namespace HNG
{
    public struct RawState
    {
        public uint dwButtons;
        public float bLeftTrigger;
        public float bRightTrigger;
        public float sThumbLX;
        public float sThumbLY;
        public float sThumbRX;
        public float sThumbRY;
    }
}
