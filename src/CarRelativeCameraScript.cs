/*
 * On a camera switch, attaches this camera to the object tagged "Player" and places it at a fixed
 * offset in that object's local space. Only that offset is saved to and restored from JSON.
 */
using UnityEngine;

/// <summary>
/// 車に相対的位置のカメラScript
/// シリアライズ時は親トランスフォームは外す
/// </summary>
public class CarRelativeCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable
{

    #region Parameter
    [SerializeField]
    public Parameter parameter = new Parameter();
    [System.Serializable]
    public class Parameter
    {
        /// <summary>
        /// 位置のオフセット
        /// </summary>
        public Vector3 offsetPosition = new Vector3(0f, 2f, -5f);
    }
    #endregion


    /// <summary>
    /// Only Parameter is written, so the parent link is never part of the JSON.
    /// </summary>
    string IMonoBehaviorJsonSerializable.Serialize()
    {
        // シリアライズ時は親トランスフォームは外す
        return JsonHelper.Serialize(parameter);
    }

    void IMonoBehaviorJsonSerializable.Deserialize(string json)
    {
        // Replaces the whole Parameter object instead of merging fields into it.
        parameter = JsonHelper.Deserialize<Parameter>(json);
    }

    /// <summary>
    /// カメラ変更イベント
    /// </summary>
    /// <param name="beforeCamera">１つ前のカメラ</param>
    public void OnChangeCamera(Camera beforeCamera)
    {
        // 車を探す
        GameObject car = GameObject.FindGameObjectWithTag("Player");

        // If no object has the tag, the transform is left exactly as it was.
        if ( car != null )
        {
            // Copying the car's world pose before parenting leaves the local rotation at identity.
            // The default offset (0,2,-5) then lands 2 up and 5 back along the car's own axes.
            this.transform.position = car.transform.position;
            this.transform.rotation = car.transform.rotation;

            this.transform.parent = car.transform;
            this.transform.localPosition = parameter.offsetPosition;
        }
        else
        {
            // リカオンとかのチュートリアルシーンでは、Inspector上の位置を採用する
        }
    }
}
