/*
 * Each frame sets the attached LensFlare's brightness to the inverse of its distance to the first
 * enabled camera times attenuationRate, clamped between minBrightness and maxBrightness.
 */
using UnityEngine;

/// <summary>
/// LensFlareコンポーネントと同じオブジェクトにアタッチし、有効なカメラとの距離に応じてフレアの明るさを変える。
/// </summary>
public class EffectLensFlareDistanceBrightness : MonoBehaviour
{

    /// <summary>
    /// The minimum brightness.
    /// </summary>
    public float minBrightness;
    /// <summary>
    /// The max brightness.
    /// </summary>
    public float maxBrightness = 1f;

    /// <summary>
    /// The attenuation rate.
    /// </summary>
    public float attenuationRate = 1;
	#region private method
	void Update() 
	{
		Camera currentCamera = null;
		// Uses the first enabled camera in Camera.allCameras order; with none, brightness is left
		// unchanged.
		foreach (Camera camera in Camera.allCameras) 
		{
			if (camera.enabled == true) 
			{
				currentCamera = camera;
				break;
			}
		}

		LensFlare light = GetComponent<LensFlare>();
		if ((light != null) && (currentCamera != null))
		{
			float distance = Vector3.Distance(transform.position, currentCamera.transform.position);
			if (distance != 0f)
			{
				// For example, distance 4 with rate 0.5 gives 0.5; a zero distance gives 0, which
				// the clamp then raises to minBrightness.
				light.brightness = 1/(distance * attenuationRate);
			}
			else
			{
				light.brightness = 0f;
			}

			light.brightness = Mathf.Clamp(light.brightness, minBrightness, maxBrightness);
		}
	}
	#endregion
}
