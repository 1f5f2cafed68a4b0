/*
 * Test case base whose result is set once. The first Success or Fail call wins and later calls are
 * ignored, so isFinished never reverts once true. ValvanorTestSuite polls isFinished and isScceed
 * to decide whether to advance.
 */
using UnityEngine;
using System;

/// <summary>
/// ValvanorTestSuiteで使われるのを想定しているテストのstub
/// </summary>
[Serializable]
public class ValvanorTestCase:MonoBehaviour{
  private bool _isSucceed;
  private bool _isFailed;

  /// <summary>
  /// テストが終了しているかどうか。
  /// </summary>
  public bool isFinished { get { return _isSucceed || _isFailed; } }

  /// <summary>テストが失敗したかどうか</summary>
  public bool isFailed { get { return _isFailed; } }

  /// <summary>テストが成功したかどうか</summary>
  public bool isScceed { get { return _isSucceed; } }

  /// <summary>
  /// テストが成功した時によぶ。
  /// </summary>
  protected void Success () {
    if (_isSucceed || _isFailed) { return; }
    _isSucceed = true;
  }

  /// <summary>
  /// テストが失敗したとき呼ぶ。
  /// </summary>
  protected void Fail () {
    if(_isSucceed || _isFailed){ return; }
    _isFailed = true;
  }
}
