using UnityEngine;

public class SelfCopy : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Instantiate also copies SelfCopy. Removing it from the clone keeps the clone from
		// copying itself again.
		GameObject go = (GameObject)GameObject.Instantiate(this.gameObject);
		Destroy(go.GetComponent(typeof(SelfCopy)));
		go.transform.parent = this.transform.parent;
		Vector3 scale = go.transform.localScale;
		// A Y scale of -1 mirrors the clone vertically. It sits as a sibling at local y 0.000345.
		scale.y = -1.0f;
		go.transform.localScale = scale;
		Vector3 pos = go.transform.localPosition;
		pos.y = 0.000345f;
		go.transform.localPosition = pos;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
