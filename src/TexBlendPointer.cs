/*
 * Only holds an Inspector-assigned reference to the texture blend object.
 */
using UnityEngine;

public class TexBlendPointer : MonoBehaviour {
	
	// テクチャをブレンドするオブジェクト
	public GameObject texBlendObject;
}
