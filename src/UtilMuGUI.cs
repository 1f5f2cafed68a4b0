/*
 * Static IMGUI helpers for debug screens: integer fields with step buttons, and a wheel picker
 * over a sorted id list. The list lives in static wheelIds and tmpValStr. initWheel builds it,
 * ButtonLRWheel reads it each OnGUI pass, and dispose clears it. Each helper returns the possibly
 * changed value, which the caller must store and pass back next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public sealed class UtilMuGUI {

  private UtilMuGUI() { }  // インスタンス化しない
  /// <summary>
  /// 横ボタン入りの部品
  /// </summary>
  /// <param name="val">数値</param>
  /// <param name="text">名前</param>
  /// <returns>（<-ボタンか->ボタンを押されたら）数値 増減値</returns>
  public static int ButtonLR(int val, string text, int min = -999999, int max = +999999, int hei=18) {
    GUILayout.BeginHorizontal();
      GUILayout.Label(text, GUILayout.Width(70), GUILayout.MinHeight(hei));
      int parsed;
      // Text that does not parse keeps the old value. The buttons then step it, and Clamp bounds
      // the result to min..max.
      if (int.TryParse(GUILayout.TextField(val.ToString(), GUILayout.Width(70), GUILayout.MinHeight(hei)), out parsed)) {
        val = parsed;
      }
      if (GUILayout.Button("<", GUILayout.Width(50), GUILayout.MinHeight(hei))) {
        --val;
      }
      if (GUILayout.Button(">", GUILayout.Width(50), GUILayout.MinHeight(hei))) {
        ++val;
      }
      val = Mathf.Clamp(val, min, max);
      GUILayout.Label("", GUILayout.Width(100), GUILayout.MinHeight(hei));
    GUILayout.EndHorizontal();
    return val;
  }


  /// <summary>
  /// Slot 0 holds the selected position ix and slots 1..n hold the sorted wheel ids, so the id at
  /// position ix is wheelIds[ix + 1].
  /// </summary>
  private static int[] wheelIds = null;
  // 各表示領域
  //------------------------------------
  // ボタンLRWheel
  //------------------------------------
  private static string tmpValStr = null;
  public static int ButtonLRWheel(int val, string text, int hei = 18) {
    if (wheelIds == null) { return val; }
    GUILayout.BeginHorizontal();
    int len = wheelIds.Length - 1;
    int ix  = wheelIds[0];
    int old = val;
    GUILayout.Label(text);
    // tmpValStr keeps typed text across frames while it fails to parse or lies in 0..999, so
    // partial input is not overwritten by val.
    string before = (tmpValStr==null)? val.ToString(): tmpValStr;
    string after = GUILayoutEx.TextField(before, GUILayoutEx.MaxWid70);
    if(before != after){
      try {
        val = int.Parse(after);
        if(val >= 1000 || val < 0){
          tmpValStr = null;
        }else{
          tmpValStr = after;
        }
      } catch (FormatException) {
        tmpValStr = after;
      }
    }
    // The step buttons work only with more than one id, and stepping wraps. E.g. with len 5 and ix
    // 3, ≫ gives 13, which wraps to 0 and returns wheelIds[1]; ≪ gives -7, which wraps to 4.
    GUI.enabled = (len > 1);
      bool b1 = GUILayout.Button("  ≪  ");
      bool b2 = GUILayout.Button("  ＜  ");
      bool b3 = GUILayout.Button("  ＞  ");
      bool b4 = GUILayout.Button("  ≫  ");
    GUI.enabled = true;
    if(len > 1){
      if (b1 || b2 || b3 || b4) {
        ix += (b1? -10: 0) + (b2? -1: 0) + (b3? +1: 0) + (b4? +10: 0);
        if (ix < 0) {
          ix = len - 1;
        }
        else
        if (ix >= len) {
          ix = 0;
        }
        wheelIds[0] = ix;
        val = wheelIds[ix + 1];
      }
      else
      // WHEEL直接変更
      if (val != old) {
        if(val >= 1000 || val < 0){
          // A typed value outside 0..999 selects the position of the matching id; with no match,
          // ix stays unchanged.
          for (int i=0 ; i<len ; ++i) {
            if(val == wheelIds[i+1]){
              wheelIds[0] = ix = i; break;
            }
          }
        }
      }
    }
    string str = (ix == 0? (val == -1? "-": "unknown") : ix.ToString()) + "/" + (len-1);
    GUILayout.Label(str);
    GUILayout.EndHorizontal();
    return val;
  }

  public static void initWheel(string mst_wheels, params int[] paramIds) {
    tmpValStr = null;
    var wheelIdList = new List<int>();
    int itemIndex = 0;
    // After Sort, whatever lands at index 0 is replaced by itemIndex. The -1000 entry takes that
    // place when no smaller id is added.
    wheelIdList.Add(-1000); // 特に効果はありませんが余白を作
    wheelIdList.Add(   -1); // routey課題共通 未使用:それ以外
    if(mst_wheels != null){
      // WHEEL一覧をファイルから取得する
      Regex idRegex = new Regex("\"id\":(?<id>\\d+)");
      int counter = 0;
      for(var match = idRegex.Match(mst_wheels) ; match.Success ; match = match.NextMatch()) {
        int id = int.Parse(match.Groups["id"].Value);
        wheelIdList.Add(id);
        // paramIds[0] is read for every match, so at least one id must be passed. itemIndex counts
        // matches in file order, starting at 1.
        if(id == paramIds[0]){
          itemIndex = counter + 1;
        }
        ++counter;
      }
      if(paramIds.Length > 1){
        for(int i=1 ; i<paramIds.Length ; ++i){
          wheelIdList.Add(paramIds[i]);
        }
      }
    }
    // そのまま最初のidから並び変わるので見分がつかないので並べ替える
    wheelIdList.Sort();
    wheelIdList[0] = itemIndex;
    wheelIds = wheelIdList.ToArray();
  }
  public static IEnumerator initWheel(params int[] paramIds) {
    string urlBase = Path.Combine(Application.streamingAssetsPath, "Debug/DebugResources");
    if(Application.platform != RuntimePlatform.Android){ urlBase = "file:///" + urlBase;}
    string url = Path.Combine(urlBase, "mst_wheels.txt");
    var www = new WWW(url);
    yield return www;
    string mst_wheels = www.text.Trim(); //コードの後ろに改行コードが付くらしい
    initWheel(mst_wheels, paramIds);
  }

  /// <summary>
  /// 数値入力部品
  /// </summary>
  /// <param name="str">文字列</param>
  /// <param name="val">数値</param>
  /// <returns>入力された数値</returns>
  public static int IntField(string str, int val) {
    GUILayout.Label(str, GUILayout.Width(50));

    int parsed;
    if (int.TryParse(GUILayout.TextField(val.ToString(), GUILayout.Width(70)), out parsed)) {
      val = parsed;
    }
    return val;
  }

  public static void dispose() {
    if(wheelIds != null){
      wheelIds = null;
    }
  }
}
