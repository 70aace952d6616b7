/*
 * Enumerates the value ranges an input can report, each named by its start and end, such as
 * OneToMinusOne.
 */
using UnityEngine;


namespace InControl
{
	public enum InputRangeType
	{
		None = 0,
		MinusOneToOne = 1,
		OneToMinusOne = 2,
		ZeroToOne = 3,
		ZeroToMinusOne = 4,
		OneToZero = 5,
		MinusOneToZero = 6,
		ZeroToNegativeInfinity = 7,
		ZeroToPositiveInfinity = 8,
		Everything = 9
	}
}
