namespace HNG
{
    /// <summary>
    /// One bit per button in RawState.dwButtons, laid out like an XInput gamepad's wButtons
    /// (Help takes the guide button's bit).
    /// </summary>
    [System.Flags]
    public enum ButtonsConstants : uint
    {
        None = 0,
        DPadUp = 0x0001,
        DPadDown = 0x0002,
        DPadLeft = 0x0004,
        DPadRight = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftThumb = 0x0040,
        RightThumb = 0x0080,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        Help = 0x0400,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000
    }
}
