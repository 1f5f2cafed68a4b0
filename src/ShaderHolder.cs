/*
 * Component exposing two static entry points, HyokaOpen and HyokaClose, whose bodies do nothing.
 */
using UnityEngine;

public class ShaderHolder : MonoBehaviour
{
	public static void HyokaOpen()
	{
	}
	public static void HyokaClose()
	{
	}
}
