/*
 * Component whose OnGUI hook runs on each GUI event but draws nothing.
 */
using UnityEngine;

public class StageSelectScript : MonoBehaviour
{
	void OnGUI ()
	{
		
	}
}
