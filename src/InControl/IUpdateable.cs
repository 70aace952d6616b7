/*
 * Contract for objects that are updated with a tick counter and the frame's delta time.
 */
using UnityEngine;


namespace InControl
{
	public interface IUpdateable
	{
		void Update( ulong updateTick, float deltaTime );
	}
}
