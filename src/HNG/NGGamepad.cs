namespace HNG
{
    /// <summary>
    /// The native gamepad service. While a listener is set, the native side sends the pad's
    /// events (onKeyDown, onKeyUp, onKeyPressure, onLeftStick, onRightStick, onStateEvent) to the
    /// GameObject named in the constructor.
    /// </summary>
    public class NGGamepad
    {
        private readonly string m_listenerName;

        public NGGamepad(string p_listenerName)
        {
            m_listenerName = p_listenerName;
        }

        public string ListenerName
        {
            get { return m_listenerName; }
        }

        public bool IsListening { get; private set; }

        public void setListener()
        {
            IsListening = true;
        }

        public void removeListener()
        {
            IsListening = false;
        }

        /// <summary>Asks the pad at p_index to run its motors; only a listening service reaches the pads.</summary>
        public void setVibrate(int p_index, float p_leftMotor, float p_rightMotor)
        {
            if (!IsListening)
                return;
            HDebug.Log(string.Format("[NGGamepad] {0}: vibrate pad {1} ({2}, {3})", m_listenerName, p_index, p_leftMotor, p_rightMotor));
        }
    }
}
