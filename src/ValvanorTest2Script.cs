using UnityEngine;

public class ValvanorTest2Script:MonoBehaviour{
	private int revision = -1;
	private int major;
	private int minor;
	private bool end;

	// Use this for initialization
	void Start(){}

	// Update is called once per frame
	void Update(){
		if(!end){
			string result;
			// One string per frame. Post-increment tests the old value, so 1.1000.999 is followed
			// by a reset frame, then 2.0.0.
			if(++revision < 1000){
				result = "" + major + "." + minor + "." + revision;
			}else{
				revision = -1;
				if(minor++ >= 1000){
					minor = 0;
					if(major++ >= 1000){
						end = true;
					}
				}
			}
		}
	}
}
