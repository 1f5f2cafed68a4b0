/*
 * Scrolls the main texture of this object's material at xmove and ymove per second, keeping each
 * offset wrapped into 0 to 1.
 */
using UnityEngine;

/// <summary>
/// テクスチャをスクロールさせる
/// </summary>
public class TextureScrollerTest : MonoBehaviour {

	// スクロールするテクスチャ
	public float xmove;
	public float ymove;

	private float xoffset;
	private float yoffset;

	private bool valid;

	private Material mat;

	void Start()
	{
		Renderer renderer = this.gameObject.GetComponent<Renderer>();
		if( renderer != null )
		{
			mat = renderer.material;

			if( mat != null )
			{
				valid = mat.HasProperty( ( "_MainTex" ) );
			}
		}
	}

	void Update ()
	{
		if( valid )
		{
			float delta = Time.deltaTime;
			// E.g. offset 0.9 plus 0.5 per second over 0.4 seconds gives 1.1, wrapped to 0.1.
			xoffset = Mathf.Repeat( xoffset + xmove*delta, 1.0f );
			yoffset = Mathf.Repeat( yoffset + ymove*delta, 1.0f );

			mat.SetTextureOffset( "_MainTex", new Vector2( xoffset, yoffset ) );
		}
	}

	void OnDestroy()
	{
		// Releases the per-renderer material copy that renderer.material creates.
		Object.DestroyImmediate( this.GetComponent<Renderer>().material );
	}
}
