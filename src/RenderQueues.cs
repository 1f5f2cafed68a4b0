using UnityEngine;

/// <summary>
/// RenderQueue用パラメータに定数を設定する
/// </summary>
public sealed class RenderQueues
{
  /// <summary>
  /// 通常物の RenderQueueの値
  /// </summary>
  public const int RQ_DEFAULT = 3000;

  /// <summary>
  /// 加算透過物の RenderQueueの値
  /// </summary>
  public const int RQ_ADDITA = 2500;

  /// <summary>
  /// 半透明物の RenderQueueの値
  /// </summary>
  public const int RQ_ALPHAITA = 2999;

  /// <summary>
  /// ガラスの情報管理用。 操作しません。
  /// </summary>
  public const int RQ_GLASS = 2998;

  /// <summary>
  /// wallの ShadowCaster pass 用。 操作しません。
  /// </summary>
  public const int RQ_SHADOW = 2997;

  /// <summary>
  /// 座標を下げたFloorの情報管理用。 操作しません。
  /// </summary>
  public const int RQ_FLOOR = 2996;

  /// <summary>
  /// 加算透過物の手前分 RenderQueueの値
  /// </summary>
  public const int RQ_REVERSEADDITA = 2995;

  /// <summary>
  /// 半透明物の手前分 RenderQueueの値
  /// </summary>
  public const int RQ_REVERSEALPHAITA = 2994;

  /// <summary>
  /// ガラスの情報管理で、車が最も手前に来た場合。操作しません。
  /// </summary>
  public const int RQ_REVERSEGLASS = 2993;

  private RenderQueues()
  {/** インスタンス化しない **/}

  /// <summary>
  /// リソースごとのrenderQueueを変更するメソッドです。
  /// </summary>
  /// <param name="obj">変更対象のゲームオブジェクト</param>
  /// <param name="rq">設定するrenderQueue</param>
  public static void setRenderQueue( GameObject obj, int rq )
  {
    // A null object is ignored.
    if ( obj == null )
    {
      return;
    }
    GameObject[] childs = UtilValsarel.GetFineParts(obj, true);

    foreach ( GameObject child in childs )
    {
      // This edits sharedMaterial, so every renderer using that material gets the new queue.
      Material mat = child.GetComponent<Renderer>().sharedMaterial;    

      // Only queues within 100 of RQ_DEFAULT are changed; a material at 2000, for example, keeps
      // its queue.
      if(isTransparent(mat)){
        mat.renderQueue= rq;
      }
    }
  }

  public static bool isTransparent(Material mat){
    // True for queues 2901 to 3099. Every RQ_ constant except RQ_ADDITA (2500) lies in this band,
    // so a material set to 2500 isn't changed again.
    return Mathf.Abs(RQ_DEFAULT - mat.renderQueue) < 100;
  }
}
