/*
 * Exercises JsonHelper. Awake deserializes nested AA with c null. The OnGUI buttons deserialize a
 * dictionary with a nested args object, then a class with a private field s. They also round-trip
 * a string holding Japanese text, a tab and a newline. Results are only held in locals.
 */
using UnityEngine;
using System.Collections.Generic;

public class ValvanorTestScript:MonoBehaviour{
  public class AA{
    public B b;
    public class B{
      public C c;
      public class C{
        public string a;
      }
    }
  }
  public class A{
    public B a;
    private string s;
    public class B{
      public int a;
    }
  }

  void Start() {
  }

	void Update () {
	}

  void Awake() {
    string str = @"{ 
                ""b"": { ""c"" : null }
        }";
    var obj = JsonHelper.Deserialize<AA>(str);
  }

	void OnGUI() {
		if(GUILayout.Button("TEST")){
      string str = "{\"eventID\":\"OnStartAvatarRegist\",\"args\":{\"select_avatar_id\":10,\"SE\":\"Decide\"}}";
      var obj = JsonHelper.Deserialize<Dictionary<string,object>>(str);
      // as yields null instead of throwing when args is not deserialized as a dictionary.
      Dictionary<string,object> args = obj["args"] as Dictionary<string,object>;
    }

    if(GUILayout.Button("A")){
      string str = "{\"s\":\"OnStartAvatarRegist\",\"a\":{\"a\":10}}";
      var obj = JsonHelper.Deserialize<A>(str);
    }

    if(GUILayout.Button("String")){
      string str = "あいうえおかきくけこさし数0\t\n";
      string serialyzed = JsonHelper.Serialize(str);
      str = JsonHelper.Deserialize<string>(serialyzed);
    }

  }
}
