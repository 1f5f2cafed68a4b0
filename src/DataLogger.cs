/*
 * Records accel, brake and rpm once per frame after StartLogging runs, and writes them as CSV when
 * the object is destroyed. Values come from current, which another component fills; nothing is
 * written if logging never started.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

/// <summary>
/// デバッグ用: 車のアクセル, ブレーキ, 回転数をフレームごとに記録し、破棄時に persistentDataPath/DataLogger.csv へ書き出す.
/// CarScript が毎フレーム current を埋め、"StartLogging" で記録を始める.
/// </summary>
public class DataLogger : MonoBehaviour
{
	public class Record
	{
		public float accel;
		public float brake;
		public float rpm;
	}

	public Record current = new Record();
	private bool logging = false;
	private float startTime;
	/// <summary>
	/// The header is the first line, so the file is valid CSV even with no frames logged.
	/// </summary>
	private List<string> lines = new List<string> { "time,accel,brake,rpm" };

	void StartLogging()
	{
		logging = true;
		startTime = Time.time;
	}

	void LateUpdate()
	{
		if (logging) {
			// Invariant culture keeps decimal points as dots, so commas only separate columns.
			lines.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Time.time - startTime, current.accel, current.brake, current.rpm));
		}
	}

	void OnDestroy()
	{
		if (logging) {
			File.WriteAllLines(Path.Combine(Application.persistentDataPath, "DataLogger.csv"), lines.ToArray());
		}
	}
}
