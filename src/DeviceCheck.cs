/*
 * Reports device support from a public static flag that starts as true and that any code may
 * change.
 */
using UnityEngine;

public class DeviceCheck
{
	public static bool supportflag = true;

	public static bool isSupport()
	{
		return supportflag;
	}
}
