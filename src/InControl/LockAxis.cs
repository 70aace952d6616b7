/*
 * Enumerates which axis, if any, is locked: none, horizontal or vertical.
 */
using UnityEngine;


namespace InControl
{
	public enum LockAxis
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2
	}
}
