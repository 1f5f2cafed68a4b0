/*
 * Renders a live reflection cubemap for a car tagged "Player". Start finds the
 * Offset/CubemapCamera child and disables it, creates a cube RenderTexture, and assigns it to the
 * _Cube property of descendant materials. Update then re-renders the camera into that texture.
 */
using UnityEngine;

public class RealtimeReflectionCarScript: MonoBehaviour {
	public bool EnableRealtime = true;
	public int cubemapSize = 64;
	public LayerMask layerMask= -1;
	private bool EnableRealtime2;
	private Camera cam;
	private RenderTexture rtex;

	void Start() {
		EnableRealtime2 = EnableRealtime && "Player".Equals( gameObject.tag );
		PRINT( "Start() tag="+gameObject.tag+" EnableRealtime2="+EnableRealtime2 );
		if( EnableRealtime2 ) {
			Transform t=gameObject.transform.Find( "Offset" ).Find( "CubemapCamera" );
			cam=t.gameObject.GetComponent<Camera>();
			PRINT( " cam.cullingMask="+cam.cullingMask );
			PRINT( " cam.nearClipPlane="+cam.nearClipPlane );
			PRINT( " cam.farClipPlane="+cam.farClipPlane );
			PRINT( " cam.enabled="+cam.enabled );
			// Disabled so the camera draws only when RenderToCubemap is called.
			cam.enabled=false;
			PRINT( " cam="+cam );
			rtex=new RenderTexture( cubemapSize,cubemapSize,16 );
			rtex.isPowerOfTwo=true;
			rtex.isCubemap=true;
			rtex.hideFlags=HideFlags.HideAndDontSave;
			PRINT( " rtex="+rtex );
			searchTransform( gameObject.transform );
		}
	}
 
	private void searchTransform(Transform tra) {
		foreach(Transform child in tra) {
			if( child == null ) {
				continue;
			}
			// Recursion stops below a transform once setTransform returns true, which also happens
			// after a caught exception.
			if( !setTransform( child ) ) {
				searchTransform( child );
			}
		}
	}
 
	private bool setTransform(Transform tra) {
		if( tra == null ) {
			return false;
		}
		try {
			Renderer r=tra.gameObject.GetComponent<Renderer>();
			if( r == null ) {
				return false;
			}
			Material m=r.material;
			if( !m.HasProperty( "_Cube" ) ) {
				return false;
			}
			m.SetTexture( "_Cube",rtex );
			PRINT( " SetTexture done tra="+tra );
		} catch( System.Exception e ) {
			PRINT( " e="+e );
		}
		return true;
	}
 
	private int nFrame;
	public int FrameSkip;
	void Update() {
		nFrame++;
		if( EnableRealtime2 ) {
			// FrameSkip 0 renders every frame; FrameSkip 3 renders on frames 3, 6 and 9, since
			// nFrame is incremented first.
			if( FrameSkip == 0 || (nFrame % FrameSkip) == 0 ) {
				PRINT( " RenderToCubemap" );
				cam.RenderToCubemap( rtex );
			}
		}
	}
 
	private void PRINT( string s ) {
		print( GetType().FullName+"["+nFrame+"]: "+s );
	}
}
