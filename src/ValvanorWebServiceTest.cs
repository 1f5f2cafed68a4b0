/*
 * Sends one request through an HttpWebRequestService added to this object, ignoring the result and
 * error. It draws tex at the top-left whenever tex is set.
 */
using UnityEngine;

public class ValvanorWebServiceTest : ValvanorTestCase
{
  private Texture2D tex;

  private void Start() {
    var reqS = gameObject.AddComponent<HttpWebRequestService>();

    HttpWebRequestService.RequestContext req = new HttpWebRequestService.RequestContext();
    req.url = "http://test-pc.example/racing/busyloop.php";

    reqS.Request(req , (result, err) => {
    });
  }

  private static AsyncCallback<HttpWebRequestService.ResultContext> aah;

  void OnGUI(){
    if(tex != null){
      GUI.DrawTexture(new Rect(0,0,tex.width,tex.height),tex);
    }
  }
}
