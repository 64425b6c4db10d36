/*
 * Turns on-screen HUD buttons, keyboard axes, device tilt and gamepad actions into a steering
 * value and a throttle value for the car. Start subscribes to the HUD press events, builds the
 * InControl action set and then picks an input type, which EnableInputType stores in m_inputType.
 * The HUD callbacks keep a bit set of held buttons in m_inputPressed and recompute the cached
 * m_horizontalAxis and m_verticalAxis from it. GetHorizontalAxis and GetVerticalAxis switch on
 * m_inputType, prefer a nonzero keyboard, tilt or controller reading, and otherwise fall back to
 * the cached button axes.
 */
using UnityEngine;
using System;
using InControl;

public class InputHandler : MonoBehaviour {
	
	/// <summary>
	/// Gamepad action set in which Move is a one-axis action with Left as its negative side and
	/// Right as its positive side, so its value runs from -1 to 1.
	/// </summary>
	private class CarActions : PlayerActionSet {
			public PlayerAction Left;
			public PlayerAction Right;
			public PlayerOneAxisAction Move;
			public PlayerAction Accelerate;
			public PlayerAction Nitro;

			public CarActions() {
				Accelerate = CreatePlayerAction( "Accelerate" );
				Nitro = CreatePlayerAction( "Nitro" );
				Left				= CreatePlayerAction( "Left" );
				Right				= CreatePlayerAction( "Right" );
				// Left and Right must already exist here because Move is built from them.
				Move   = CreateOneAxisPlayerAction( Left, Right );
			}
		
			/// <summary>
			/// Start calls this once, right after construction. D-pad and left stick steer; face
			/// button 1, right bumper or right trigger accelerate; face buttons 2 or 3 fire nitro.
			/// </summary>
			public void SetDefaultActions ()
			{
				Left.AddDefaultBinding( InputControlType.DPadLeft );
				Left.AddDefaultBinding( InputControlType.LeftStickLeft );
				
				Right.AddDefaultBinding( InputControlType.DPadRight );
				Right.AddDefaultBinding( InputControlType.LeftStickRight );

				Accelerate.AddDefaultBinding ( InputControlType.Action1 );
				Accelerate.AddDefaultBinding ( InputControlType.RightBumper );
				Accelerate.AddDefaultBinding ( InputControlType.RightTrigger );

				Nitro.AddDefaultBinding ( InputControlType.Action2);
				Nitro.AddDefaultBinding ( InputControlType.Action3);
			}
		}
	
	/// <summary>
	/// These are flags so that several HUD buttons can be held at once. BothHorizontal masks the
	/// two steering bits together.
	/// </summary>
	[Flags]
	private enum EInputPressed
	{
		None = 0,
		Left = 1 << 0,
		Right = 1 << 1,
		Forward = 1 << 2, 
		Backward = 1 << 3,

		BothHorizontal = Left | Right
	}

	//---Tweakers
	public bool ForceInputType;
	/// <summary>
	/// With ForceInputType set, Start uses this serialized value and also writes it to the user
	/// profile.
	/// </summary>
	[SerializeField] private EInputType m_inputType;

	public bool EnableCameraTilt;
	/// <summary>
	/// Band on the absolute value of acceleration.x: values below RangeStart count as no tilt, and
	/// values at RangeEnd or beyond count as full tilt.
	/// </summary>
	[MinMaxRange(0.0f, 1)] public MinMaxRange TiltUsableRange = new MinMaxRange(0.07f, 0.4f);
	public bool UseAnalogInput = true;
	public float TiltMultiplier = 1.0f;

	//---Input Managment
	private float m_horizontalAxis;
	private float m_verticalAxis;
	private CarActions m_carActions;
	private PlayerAction m_accelAction;
	private PlayerAction m_nitroAction;

	/// <summary>
	/// Bit set of the HUD buttons currently held. Only the button callbacks change it, through
	/// UpdateInputPressed.
	/// </summary>
	private EInputPressed m_inputPressed;

	// Use this for initialization
	void Start () 
	{
		HudController hud = RRApplication.Instance.UI.HUD;
			hud.onLeftPress += OnLeftButton;
			hud.onRightPress += OnRightButton;
			hud.onAcceleratorPress += OnAccelButton;
			hud.onNitroPress += OnNitroButton;

			// Built before any input type is enabled, so that in Controller mode Update and the
			// axis getters can read it.
			m_carActions = new CarActions();
			m_carActions.SetDefaultActions();

		// Priority order: a forced inspector type (also saved to the profile), then
		// AutoAccelerate3 for Endless races, then the type stored in the user profile.
		if( ForceInputType )	
		{
			UserProfilePersistence.Instance.SetInputType( m_inputType );
			EnableInputType( m_inputType );
		}
		else if ( StaticData.RaceType == RaceType.Endless )
		{
			EnableInputType( EInputType.AutoAccelerate3 );
		}
		else
		{
			EnableInputType( UserProfilePersistence.Instance.UserProfile.InputType );
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// EnableInputType disables this component for every type except Controller, so in practice
		// this polling runs only in Controller mode.
		if( m_inputType == EInputType.Controller )
		{
			if ( m_carActions.Nitro.WasPressed )
			{
				OnNitroButton(true);
			}
		}
	}
	
	/// <summary>
	/// Sets or clears every bit in p_flagToSet together.
	/// </summary>
	private void UpdateInputPressed( EInputPressed p_flagToSet, bool p_add )
	{
		if ( p_add )
		{
			m_inputPressed |= p_flagToSet;
		}
		else
		{
			m_inputPressed &= ~p_flagToSet;
		}
	}

	private void OnLeftButton( bool p_pressed )
	{
		UpdateInputPressed( EInputPressed.Left, p_pressed );
		UpdateHorizontalAxis();
	}
	
	private void OnRightButton( bool p_pressed )
	{
		UpdateInputPressed( EInputPressed.Right, p_pressed );
		UpdateHorizontalAxis();
	}
	
	/// <summary>
	/// Both steering buttons held, or neither, gives 0; only Left gives -1; only Right gives 1.
	/// Example: holding Left and then pressing Right gives 0, and releasing Left afterwards gives
	/// 1.
	/// </summary>
	private void UpdateHorizontalAxis() {

		if( (m_inputPressed & EInputPressed.BothHorizontal) == EInputPressed.BothHorizontal ||  //---By default, overlaping events result in axis queried by the external api
			(m_inputPressed & EInputPressed.BothHorizontal) == EInputPressed.None )
		{
			m_horizontalAxis = 0;
		}
		else if( ( m_inputPressed & EInputPressed.Left ) != EInputPressed.None )
		{
			m_horizontalAxis = -1.0f;
		}
		else if( ( m_inputPressed & EInputPressed.Right ) != EInputPressed.None )
		{
			m_horizontalAxis = 1.0f;
		}
	}
	
	/// <summary>
	/// Endless races always report full throttle. Otherwise the Forward bit gives 1 and its absence
	/// gives 0; the Backward bit is not read.
	/// </summary>
	private void UpdateVerticalAxis() {
		if ( StaticData.RaceType == RaceType.Endless )
		{
			m_verticalAxis = 1;
		}
		else if( ( m_inputPressed & EInputPressed.Forward ) != EInputPressed.None )
		{
			m_verticalAxis = 1;
		}
		else
		{
			m_verticalAxis = 0;
		}
	}
	
	/// <summary>
	/// Classic types accelerate while the button is held. Other types invert the button: releasing
	/// it sets Forward and pressing it sets Backward, so the car throttles unless the button is
	/// held. EnableInputType calls this with false, which sets Forward for non-classic types.
	/// </summary>
	private void OnAccelButton( bool p_pressed )
	{
		switch( m_inputType )
		{
		case EInputType.Classic1:
		case EInputType.Classic2:
			UpdateInputPressed( EInputPressed.Forward, p_pressed );
			UpdateInputPressed( EInputPressed.Backward, !p_pressed );
			UpdateVerticalAxis();
			break;
		default:
			UpdateInputPressed( EInputPressed.Forward, !p_pressed );
			UpdateInputPressed( EInputPressed.Backward, p_pressed );
			UpdateVerticalAxis();
			break;
		}
		
	}
	
	/// <summary>
	/// Nitro fires only on press; a release does nothing.
	/// </summary>
	private void OnNitroButton( bool p_pressed )
	{
		if ( p_pressed )
		{
			RRApplication.Instance.Game.PlayerCar.DoNitro();
		}
	}
	
	/// <summary>
	/// Tilt types turn camera tilt on, and only Controller keeps this component enabled so that
	/// Update runs. A simulated accelerator release then resets the throttle bits for the new type.
	/// </summary>
	public void EnableInputType( EInputType p_type )
	{
		m_inputType = p_type;

		SetupTiltInput( p_type == EInputType.Tilt1 || p_type == EInputType.Tilt2 );
		
		SetupControllerInput( p_type == EInputType.Controller );
		
		OnAccelButton( false );
		
		//Event resets, since the last input type could've activated a button
	}
	
	private void SetupControllerInput( bool p_isController )
	{
		if ( p_isController )
		{
			enabled = true;
		}
		else
		{
			enabled = false;
		}
	}
	
	private void SetupTiltInput( bool p_isTilt )
	{
		EnableCameraTilt = p_isTilt;
	}
	
	public float GetHorizontalAxis()
	{
		switch( m_inputType )
		{
		case EInputType.Classic1:
		case EInputType.Classic2:
		case EInputType.AutoAccelerate1:
		case EInputType.AutoAccelerate2:
		case EInputType.AutoAccelerate3:
			// A nonzero keyboard axis wins over the HUD buttons. With UseAnalogInput false,
			// ToDigitalInput snaps it to -1 or 1.
			float digitalAxis = Input.GetAxis( "Horizontal" );
			return digitalAxis == 0 ? m_horizontalAxis : ( UseAnalogInput ? digitalAxis : ToDigitalInput( digitalAxis ));
			
			
        case EInputType.Tilt1:
        case EInputType.Tilt2:
			
			//It could happen that the tilt input doesn't update the horizontal axis, to allow auto-receive the keyboard input

			float result = UseAnalogInput ? GetAnalogTilt() : GetDigitalTilt();
			// When the tilt reading is 0, the keyboard axis is used instead.
			return result == 0 ? Input.GetAxis( "Horizontal" ) : result;

		case EInputType.Controller:
			float result2 = m_carActions.Move.Value;
			return UseAnalogInput ? result2 : ToDigitalInput( result2 );
			
		default:
			HDebug.LogWarning("[InputHandler::GetHorizontalAxis()] Input type not implemented (" + m_inputType.ToString() + ")");
			return 0;
		}
	}
	
	private float GetAnalogTilt()
	{
		// Readings with absolute x under RangeStart give 0. Otherwise x is negated when y is
		// non-negative (Mathf.Sign of 0 is 1), then clamped into the band and rescaled to a
		// magnitude from 0 to 1. With the defaults 0.07 and 0.4, x = -0.2 and y = -1 give -0.2,
		// then (-0.2 + 0.07) / 0.33 ≈ -0.39.
		float outputValue = Mathf.Abs( Input.acceleration.x ) < TiltUsableRange.RangeStart ? 0 : Input.acceleration.x * -Mathf.Sign( Input.acceleration.y );

		if( outputValue < 0 )
			outputValue = ( Mathf.Clamp( outputValue, -TiltUsableRange.RangeEnd, -TiltUsableRange.RangeStart
		                            ) + TiltUsableRange.RangeStart ) / ( TiltUsableRange.RangeEnd - TiltUsableRange.RangeStart );
		else if ( outputValue > 0 )
		{	
			outputValue = ( Mathf.Clamp( outputValue, TiltUsableRange.RangeStart, TiltUsableRange.RangeEnd
		                            ) - TiltUsableRange.RangeStart ) / ( TiltUsableRange.RangeEnd - TiltUsableRange.RangeStart );
        }
		
        return outputValue;

    }
	
	private float GetDigitalTilt()
	{
		// Uses the same dead zone as analog tilt, but takes the sign of x directly, without the
		// y-based flip, and snaps the result to -1 or 1.
		float result = Mathf.Abs( Input.acceleration.x ) < TiltUsableRange.RangeStart ? 0 : Input.acceleration.x;

		if( result < 0 )
		{
			result = -1;
		}
		else if ( result > 0 )
		{
			result = 1;
		}
		
		return result;
	}
	
	public float GetVerticalAxis()
	{
		
		//We could use the result of the running AI here instead, but there's no stupid real advantage on doing that and will require extra code
		
		switch( m_inputType )
		{
		case EInputType.Classic1:
		case EInputType.Classic2:
		case EInputType.AutoAccelerate1:
		case EInputType.AutoAccelerate2:
		case EInputType.AutoAccelerate3:
		case EInputType.Tilt1:
		case EInputType.Tilt2:
			// A nonzero keyboard Vertical axis wins. Otherwise the cached throttle from the HUD
			// button or the Endless rule is returned.
			float result = Input.GetAxis( "Vertical" );
			//It could happen that the tilt input doesn't update the vertical axis, to allow auto-receive the keyboard input
			return result == 0 ? m_verticalAxis : result;

		case EInputType.Controller:
			// Value of the Accelerate action from its bound buttons or trigger, not from the HUD
			// throttle bits.
			return m_carActions.Accelerate.Value;

		default:
			HDebug.LogWarning("[InputHandler::GetVerticalAxis()] Input type not implemented (" + m_inputType.ToString() + ")");
			return 0;
		}
	}
	
	/// <summary>
	/// Maps a value to its sign: -1, 0 or 1.
	/// </summary>
	private float ToDigitalInput( float p_input )
	{
		if ( p_input < 0 )
		{
			return -1;
		}
		else if ( p_input > 0)
		{
			return 1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// True for the AutoAccelerate and Tilt types; Classic and Controller are false.
	/// </summary>
	public bool IsAutoAccelerate {
		get {
			switch( m_inputType )
			{
			case EInputType.AutoAccelerate1:
			case EInputType.AutoAccelerate2:
			case EInputType.AutoAccelerate3:
			case EInputType.Tilt1:
			case EInputType.Tilt2:
				return true;
				
			default:
				return false;
			}
		}
	}
}
