/*
 * Declares the contract for resetting and for listening to capture a binding source from a device.
 */
using UnityEngine;


namespace InControl
{
	public interface BindingSourceListener
	{
		void Reset();
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
}
