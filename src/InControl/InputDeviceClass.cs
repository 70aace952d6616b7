/*
 * Enumerates broad device categories such as keyboard, mouse, controller, remote and flight stick.
 */
using UnityEngine;


namespace InControl
{
	public enum InputDeviceClass
	{
		Unknown = 0,
		Keyboard = 1,
		Mouse = 2,
		Controller = 3,
		Remote = 4,
		FlightStick = 5
	}
}
