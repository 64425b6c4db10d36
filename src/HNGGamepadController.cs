/*
 * Keeps one persistent gamepad component that turns JSON text messages into a shared RawState
 * snapshot. Awake creates the NGGamepad and registers its listener, focus changes unregister and
 * re-register it, and OnDestroy unregisters it. The handlers parse each message, update button
 * bits, trigger values or stick axes, and mark the pad connected; only onStateEvent can clear that
 * flag. Other code reads the state through the static instance.
 */
using SimpleJSON;
using UnityEngine;
using HNG;

public class HNGGamepadController : MonoBehaviour
{
	private RawState _state = new RawState();
	private bool _isConnected = false;
	private bool mFocused = false;
	private NGGamepad mController;
	
	#region properties
	public RawState state { get { return _state; } }
	public bool IsConnected { get { return _isConnected; } }
	
	private static HNGGamepadController _instance;
	public static HNGGamepadController instance { get { return _instance; } }
	#endregion
	
	#region events
	private void Awake ()
	{
		// Only the first instance survives; a later one removes itself before it can replace the
		// static reference or create a second controller.
		if (_instance != null)
		{
			Destroy(this);
			return;
		}
		
		_instance = this;
		// Keeps this object, and so the listener, alive across scene loads.
		DontDestroyOnLoad(this);
		mController = new NGGamepad("GameConfig");
		mController.setListener();
		
		if(mFocused)
			resumeController();
	}
	
	void OnApplicationFocus(bool focus)
	{
		mFocused = focus;
		if(mFocused)
			resumeController();
		else
			pauseController();
	}
	
	void OnDestroy()
	{
		if (mController != null)
		{
			mController.removeListener();
			mController = null;
		}
	}
	#endregion
	
	#region methods
	void resumeController()
	{
		if (mController != null)
		{
			mController.setListener();
		}
	}

	/// <summary>
	/// Pausing only unregisters, so values last written stay in _state until new events arrive.
	/// </summary>
	void pauseController()
	{

		if (mController != null)
		{
			mController.removeListener();
		}
	}

	/// <summary>
	/// Maps a raw key code to a button flag, for example 96 to A; codes outside the table yield
	/// None.
	/// </summary>
	private ButtonsConstants _GetKeyCode(int keyCode)
	{
		switch (keyCode)
		{
			case 19:		return ButtonsConstants.DPadUp;
			case 20:		return ButtonsConstants.DPadDown;
			case 21:		return ButtonsConstants.DPadLeft;
			case 22:		return ButtonsConstants.DPadRight;
			case 96:		return ButtonsConstants.A;
			case 97:		return ButtonsConstants.B;
			case 99:		return ButtonsConstants.X;
			case 100:		return ButtonsConstants.Y;
			case 102:		return ButtonsConstants.LeftShoulder;
			case 103:		return ButtonsConstants.RightShoulder;
			case 106:		return ButtonsConstants.LeftThumb;
			case 107:		return ButtonsConstants.RightThumb;
			case 108:		return ButtonsConstants.Start;
			case 198:		return ButtonsConstants.Help;
			case 4:			return ButtonsConstants.Back;
			default:		return ButtonsConstants.None;
		}
	}
	#endregion

	#region gamepad events
	void onKeyDown(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		ButtonsConstants btn = _GetKeyCode(jsonData["KeyCode"].AsInt);
		// OR sets only this button's bit, so buttons held together accumulate; onKeyUp clears just
		// that bit with AND NOT.
		_state.dwButtons = _state.dwButtons | (uint)btn;
		_isConnected = true;
	}

	void onKeyUp(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		ButtonsConstants btn = _GetKeyCode(jsonData["KeyCode"].AsInt);
		_state.dwButtons = _state.dwButtons & ~(uint)btn;
		_isConnected = true;
	}

	void onKeyPressure(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		// Only codes 104 and 105 store a pressure; any other code changes no trigger but still
		// marks the pad connected.
		if (jsonData["keyCode"].AsInt == 104)
		{
			_state.bLeftTrigger = jsonData["pressure"].AsFloat;
		}
		else if (jsonData["keyCode"].AsInt == 105)
		{
			_state.bRightTrigger = jsonData["pressure"].AsFloat;
		}
		_isConnected = true;
	}

	void onLeftStick(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		_state.sThumbLX =  jsonData["xAxis"].AsFloat;
		_state.sThumbLY =  jsonData["yAxis"].AsFloat;
		_isConnected = true;
	}

	void onRightStick(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		_state.sThumbRX =  jsonData["xAxis"].AsFloat;
		_state.sThumbRY =  jsonData["yAxis"].AsFloat;
		_isConnected = true;
	}

	void onStateEvent(string message)
	{
		JSONNode jsonData = JSON.Parse(message);
		// Action 1 sets connected and 0 clears it; any other value is logged and leaves the flag
		// unchanged.
		int action = jsonData["action"].AsInt;
		if (action == 1)
		{
			_isConnected = true;
		}
		else if (action == 0)
		{
			_isConnected = false;
		}
		else
		{
			HDebug.LogError("Unknown State");
		}
	}

	public void SetVibration(float leftMotor,float rightMotor)
	{
		// Sends the same motor pair for each index from 1 through 11.
		for(int i=1;i<12;i++)
		{
			mController.setVibrate(i, leftMotor,rightMotor);
		}
	}
	#endregion
}
