/*
 * Turns a named trigger volume into a carrier for a switched-off light. Start checks the name,
 * finds the light and collider, silences the light and hides the mesh. Local triggers hand the
 * light to a car's CarLighting on entry and exit. Global triggers hand it over on every physics
 * step the car stays inside. No callback acts until that setup has finished.
 */
using UnityEngine;

public class LightTrigger : MonoBehaviour
{
    public bool initialized = false;

    public bool isGlobalLight;
    public Light attachedLight;

	// Use this for initialization
	void Start () 
    {
        // Reset here so an Inspector value cannot let callbacks run before the checks below pass.
        this.initialized = false;

        //==========
        // プレハブの名前で"GlobalLightTrigger"もしくは"LightTrigger"を選出する
        //
        if (this.name.StartsWith("GlobalLightTrigger"))
        {
            this.isGlobalLight = true;
        }
        else if (this.name.StartsWith("LightTrigger"))
        {
            this.isGlobalLight = false;
        }
        else
        {
            // 不正な名前なので, 存在してはいけないライトが作られている, 異常な状態
            return;
        }

        // GetComponentInChildren also checks this object itself; without both a light and a
        // collider, initialized stays false and every trigger callback exits early.
        this.attachedLight = GetComponentInChildren<Light>();
        Collider col = GetComponent<Collider>();

        if(this.attachedLight && col)
        {
            //==========
            // ライトのハードウェア的な有効/無効切り替えを行う
            //
            this.attachedLight.cullingMask = 0;
            // With cullingMask 0 and the component disabled, the light itself lights nothing; only
            // its reference is passed on to CarLighting.
            this.attachedLight.enabled = false;
            col.enabled = true;
            col.isTrigger = true;

            //==========
            //メッシュレンダラーを無効にする
            //
            Renderer render = GetComponent<Renderer>();
            if( render )
            {
                render.enabled = false;
            }

            //==========
            // 初期化完了
            //
            this.initialized = true;
        }
        else
        {
        }
	}

	// Update is called once per frame
	void Update () 
    {
	}

    //=========
    // Physics
    //
    private void OnTriggerEnter(Collider other)
    {
        // ライトトリガー・エンター 
        if (this.isGlobalLight) // 対象の計算は OnTriggerStay() に任せる
        {
            return;
        }

        if (!this.initialized) // 初期化要求
        {
            return;
        }

        // CarLighting is looked up on the collider's own GameObject, so a car whose collider sits
        // on a child without that component is ignored.
        CarLighting car_lighting = other.gameObject.GetComponent<CarLighting>();
        if (car_lighting != null)
        {
            car_lighting.OnLightTriggerEnter(this.attachedLight);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // ライトトリガー・エッグジット
        if (this.isGlobalLight) // 対象の計算は OnTriggerStay() に任せる
        {
            return;
        }

        if (!this.initialized) // 初期化要求
        {
            return;
        }

        CarLighting car_lighting = other.gameObject.GetComponent<CarLighting>();
        if (car_lighting != null)
        {
            car_lighting.OnLightTriggerExit(this.attachedLight);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!this.isGlobalLight) // 対象の計算は OnTriggerEnter()/OnTriggerExit() に任せる
        {
            return;
        }

        if (!this.initialized) // 初期化要求
        {
            return;
        }

        // グローバルライトテリガー・対象はグローバルライトトリガーのみ
        CarLighting car_lighting = other.gameObject.GetComponent<CarLighting>();
        if (car_lighting != null)
        {
            car_lighting.OnGlobalLightTrigger(this.attachedLight);
        }
    }
}
