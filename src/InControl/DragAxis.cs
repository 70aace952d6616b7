/*
 * Enumerates which axes a drag acts on: both, horizontal or vertical.
 */
using UnityEngine;


namespace InControl
{
	public enum DragAxis
	{
		Both       = 0,
		Horizontal = 1,
		Vertical   = 2
	}
}
