/*
 * Enumerates controller families and hardware styles used to classify input devices, with Unknown
 * as the zero default; the nodoc markers keep it out of generated documentation.
 */
using UnityEngine;


namespace InControl
{
	// @cond nodoc
	public enum InputDeviceStyle
	{
		Unknown = 0,
		Xbox360 = 1,
		XboxOne = 2,
		PlayStation2 = 3,
		PlayStation3 = 4,
		PlayStation4 = 5,
		PlayStationVita = 6,
		PlayStationMove = 7,
		Ouya = 8,
		Steam = 9,
		AppleMFi = 10,
		AmazonFireTV = 11,
		NVIDIAShield = 12,
		NintendoNES = 13,
		NintendoSNES = 14,
		Nintendo64 = 15,
		NintendoGameCube = 16,
		NintendoWii = 17,
		NintendoWiiU = 18,
		NintendoSwitch = 19,
		Vive = 20,
		Oculus = 21
	}
	// @endcond
}
