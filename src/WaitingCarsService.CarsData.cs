/*
 * Serialize copies the waitingCars map into an array of id/time pairs, in whatever order the map
 * enumerates.
 */
using System.Collections.Generic;

public partial class WaitingCarsService
{
	private sealed partial class CarsData
	{
		// 待ち車両 (所有ID → 時刻) を保存用の配列にする
		private SerializeData[] Serialize()
		{
			var	rv	= new List<SerializeData>(waitingCars.Count);
			foreach(var car in waitingCars)
				rv.Add(new SerializeData { id = car.Key, time = car.Value });
			return rv.ToArray();
		}
	}
}
