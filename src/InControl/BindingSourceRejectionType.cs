/*
 * Enumerates why a new binding source was rejected: none, or a duplicate on the action or on the
 * action set.
 */
using UnityEngine;


namespace InControl
{
	public enum BindingSourceRejectionType
	{
		None = 0,
		DuplicateBindingOnAction = 1,
		DuplicateBindingOnActionSet = 2,
	}
}
