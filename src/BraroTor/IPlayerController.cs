/*
 * Abstracts player input: axis values, looked up by AxisCode or integer index, and mouse position.
 */
using UnityEngine;

namespace BraroTor
{
	public interface IPlayerController
	{
		float GetAxis(AxisCode code);
		float GetAxis(int axis);
		Vector2 GetMousePosition();
	}

}
