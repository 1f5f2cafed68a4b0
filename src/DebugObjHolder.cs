/*
 * Lazily makes one inactive clone of go on first use and returns it after that; it returns null
 * while go is unset.
 */
using UnityEngine;


public class DebugObjHolder : MonoBehaviour {
  public GameObject go;

  private GameObject go_clone;
  public GameObject GetObj() {
    if (go_clone == null && go != null) {
      go_clone = (GameObject)GameObject.Instantiate(go);
      go_clone.SetActive(false);
    }
    return go_clone;
  }
}
