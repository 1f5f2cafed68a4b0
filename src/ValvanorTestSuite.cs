/*
 * Runs child test cases one at a time in hierarchy order. Awake collects and deactivates them and
 * may spawn a GARRIREXRacing instance; Start activates the first test. When a test succeeds,
 * Update destroys that instance and waits for it to vanish, then spawns a fresh one and starts the
 * next test. A failed test stops the run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

/// <summary>
/// GARRIREXRacingが起動していないと起動しないTestの集合。
/// </summary>
public class ValvanorTestSuite:MonoBehaviour{
  public string runTestRegex = string.Empty;
  public bool useDummyServer = false;
  public GameObject garrirexRacing;
  public string useLoginId;
  private string garrirexRacingInstanceName = string.Empty;

  public static string loginId = string.Empty;

  protected List<GameObject> testList = new List<GameObject>();
  /// <summary>
  /// int.MaxValue marks that no test is running, both before Start and after a failure. Reaching
  /// testList.Count after the last success also ends the run.
  /// </summary>
  protected int nowTestIndex = int.MaxValue;

  protected void FindChildAddTestList(GameObject parent){
    for(int i=0 ; i<parent.transform.childCount;++i){
      var childTransform = parent.transform.GetChild(i);
      var childGameObject = childTransform.gameObject;
      if(childGameObject.activeSelf == true &&
         childGameObject.GetComponent<ValvanorTestCase>() != null)
      {
        if(runTestRegex.Length != 0){
          if(Regex.IsMatch(childGameObject.name,runTestRegex)){
            testList.Add(childGameObject);
          }
        }else{
          testList.Add(childGameObject);
        }
      }
      // Every child is deactivated whether or not it was added. The walk recurses depth-first, so
      // nested tests follow their parent in the list.
      childGameObject.SetActive(false);

      FindChildAddTestList(childGameObject);
    }
  }

  void Awake(){
    loginId = useLoginId;
    FindChildAddTestList(gameObject);
    if(garrirexRacing != null){
      InstantiateGarrirexRacing();
    }
  }

  void Start ()
  {
    //最初のテストケースを起動する
    if (this.testList.Count != 0) {
      this.nowTestIndex = 0;
      this.testList [this.nowTestIndex].SetActive (true);
    }
  }

  private bool rebootWait = false;
  void Update ()
  {
    if(!rebootWait){
      if(this.nowTestIndex < this.testList.Count){
        //テストケース一つが終わったら次を起動
        var nowTestCase = testList[nowTestIndex].GetComponent<ValvanorTestCase>();
        if( nowTestCase.isFinished ){
          nowTestCase.gameObject.SetActive(false);
          if(nowTestCase.isScceed){
            ++this.nowTestIndex;

            //最後までテストが行われていなければ次へ
            if(nowTestIndex < testList.Count){
              if(garrirexRacing != null){
                // GameObject.Find matches the instance name recorded at spawn and sees only active
                // objects.
                var garrirex = GameObject.Find(garrirexRacingInstanceName);
                var garrirexRacing = garrirex.GetComponent<GARRIREXRacing>();
                garrirexRacing.DestroyThis();
                rebootWait = true;
              }else{
                //GARRIREXRacinが必要ないテストであれば起動してしまう。
                testList[nowTestIndex].SetActive(true);
              }
            }
          }else{
            //このテストが失敗したら終了する。
            this.nowTestIndex = int.MaxValue;

            return;
          }
        }
      }
    }else{
      // Polls each frame until the old instance can no longer be found, then respawns it and
      // starts the next test.
      if(nowTestIndex < testList.Count){
        var garrirex = GameObject.Find(garrirexRacingInstanceName);
        if(garrirex == null){
          rebootWait = false;
          InstantiateGarrirexRacing();
          testList[nowTestIndex].SetActive(true);
        }
      }
    }
  }

  private void InstantiateGarrirexRacing(){
    var obj = GameObject.Instantiate(garrirexRacing)as GameObject;
    if(useDummyServer){
      IBsConnectionService connection = obj.AddComponent<BsConnectionDummyService>();
      GARRIREXRacing.service.bsConnection = connection;
    }
    // Instantiate appends (Clone) to the name, so the actual name is stored for later Find calls.
    garrirexRacingInstanceName = obj.name;
  }

}
