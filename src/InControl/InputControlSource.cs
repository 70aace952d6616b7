/*
 * Contract for reading a control's float value and bool state from a given input device.
 */
using UnityEngine;


namespace InControl
{
	public interface InputControlSource
	{
		float GetValue( InputDevice inputDevice );
		bool GetState( InputDevice inputDevice );
	}
}
