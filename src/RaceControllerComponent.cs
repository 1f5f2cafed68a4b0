/*
 * Base for race controller states, sharing one static master controller and car volume array;
 * subclasses override the lifecycle hooks and call ChangeNext to switch state, so masterController
 * must be set before db or ChangeNext are used.
 */
using UnityEngine;

public class RaceControllerComponent
{
	public static RaceControllerMasterScript masterController = null;
	public static CarBoundingVolume[] carvols = new CarBoundingVolume[2];

	protected void ChangeNext<T>() where T : RaceControllerComponent, new()
	{
		masterController.ChangeNext<T>();
	}
	
	protected static RaceDatabase db {
		get {
			return masterController.dataBase;
		}
	}

	public virtual void OnEnable()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnDisable()
	{
	}
	public virtual void OnGUI()
	{
	}

}
