/*
 * Produces a three-axis shake vector in which each of X, Y and Z follows a sine of its own
 * accumulating phase. The step of each phase is itself scaled by a second, slower phase. Init sets
 * how many axes are driven and seeds both phase sets randomly; Exec then advances them and writes
 * the results into the persistent outv.
 */
using UnityEngine;


//--------------------------------------------------------------------
public class CameraQuiverMechanical
{
    /// <summary>
    /// Number of axes that Exec updates; the phase arrays hold three entries.
    /// </summary>
    private int     N               = 3 ;
    // スピードのパラメータ 0.001
    private const float   speedMag        = 0.001f ;
	private const float   outMag          = 10.0f ;
	private const float   fmMag           = 0.2f ;
    
    // 回転角度の合計
    private float[] angs     = new float[ 3 ] ;
    // 周波数
    private float[] fmAngs   = new float[ 3 ] ;
    private float[] fmAngAdds  = { 0.11540001f, 0.1994f, 0.1594f } ;
    /// <summary>
    /// Persists between calls; any axis at or beyond N keeps its last value, which is zero at the
    /// start.
    /// </summary>
    private Vector3 outv     = Vector3.zero ;

    //-----------------------
    public void Init( int N_ ) {
        N   = N_ ;
        for( int i=0; i<N; i++ ) {
            angs[i]     = Random.value * 360.0f ;
            fmAngs[i]   = Random.value * 360.0f ;
        }
    }

    //-----------------------
    public Vector3 Exec( float speed ) {
        float sp = speed * speedMag ;
        for( int i=0; i<N; i++ ) {
          fmAngs[i] = Mathf.Repeat( fmAngs[i] + sp * fmAngAdds[i],  360.0f ) ;
          // The sine is scaled by fmMag, so a stays between 0.8 and 1.2 and stretches or shrinks
          // this axis's phase step.
          float  a   = 1.0f + Mathf.Sin( fmAngs[i] * Mathf.Rad2Deg ) * fmMag ;
          angs[i]   = Mathf.Repeat( angs[i]  + sp * a, 360.0f ) ;
          // Each component stays within plus or minus outMag, that is -10 to 10.
          outv[i]   = Mathf.Sin( angs[i] * Mathf.Rad2Deg ) * outMag ;
        }
        return outv ;
    }
}
