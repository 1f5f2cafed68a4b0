/*
 * Sums eight rotating arms of fixed length into a shake offset that lies in the XY plane. Init
 * must run first to allocate the arms and give each a turning rate and a length; until then Exec
 * returns Vector3.zero. Each Exec call moves every arm's stored angle forward by speed times its
 * rate, so calls in a row trace one continuous wobbling path. Begin jumps all arms to a random
 * point on that path.
 */
using UnityEngine;

/// <summary>
/// 魚眼用カメラ揺れクラス
/// </summary>
public class CameraQuiver
{
    /// <summary>
    /// One arm: aPhi is its current angle in degrees, aOmg is the number of degrees it turns per
    /// unit of speed, and fLength is its radius.
    /// </summary>
    private struct QuiverData
    {
        public float aPhi;
        public float aOmg;
        public float fLength;
    }

    private const int numOfArmDefault = 8 ;
    private QuiverData[]    mArmData    = null ;
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CameraQuiver() {
    }
    public void Init() {
        mArmData = new QuiverData[numOfArmDefault] ;
        SetDefaultArmData();
    }

    public void Begin() {
        // The returned vector is thrown away; the call only moves all arm angles forward by a
        // random step of 0 to 100 units of speed.
        this.Exec( Random.value * 100.0f ) ;
    }

    /// <summary>
    /// スピード指定で揺れを算出
    /// </summary>
    /// <param name="speed">大きくすると、揺れが速くなる</param>
    public Vector3 Exec( float speed ) {
        Vector3 tVector = Vector3.zero ;
    
        if ( this.mArmData != null ) {
            int tLength = this.mArmData.Length ;
            for ( int i = 0 ; i < tLength ; i++ ) {
                // Passing by ref writes the advanced angle back into the array element rather than
                // into a copy of the struct. With the default lengths the result's magnitude is
                // never more than their sum, 38.5.
                tVector += this.calcArm( ref this.mArmData[ i ], speed ) ;
            }
        }
        
        return tVector ;
    }

    /// <summary>
    /// アームの揺れ情報を計算する
    /// </summary>
    /// <param name="data">計算に使用するデータ</param>
    /// <param name="speed">速さ</param>
    /// <returns>計算結果</returns>
    private Vector3 calcArm( ref QuiverData data, float speed ) {
        //	加算
        data.aPhi += speed * data.aOmg ;
        //	揺れる向き
        data.aPhi = this.NormalizeAngle( data.aPhi ) ;
        //  回転行列を作成
        Quaternion   tQuaternion   = Quaternion.Euler( 0, 0, data.aPhi ) ;
        //  初期位置
        Vector3 tVector     = new Vector3( data.fLength, 0.0f, 0.0f ) ;	
        // Example: aPhi 350, speed 10 and aOmg 1.6479492 give 366.48, which wraps to 6.48, so the
        // arm (8,0,0) is returned rotated 6.48 degrees about Z.
        return tQuaternion * tVector ;
    }

    /// <summary>
    /// 角度の正規化	
    /// @note	MathEx.cs に同じ関数があるが、実験的に持たせている
    /// </summary>
    /// <param name="angle">-∞～+∞</param>
    private float NormalizeAngle( float angle ) {
        // Mathf.Repeat wraps into [0, 360): -30 becomes 330 and 725 becomes 5.
        return Mathf.Repeat( angle, 360.0f ) ;
    }


	/// <summary>
	/// デフォルトの数を設定する
	/// </summary>
	private void SetDefaultArmData() {
		// Indices 0 to 7 fill exactly numOfArmDefault arms; a negative rate turns that arm the
		// opposite way.
		this.mArmData[ 0 ].aOmg = 1.6479492F;
		this.mArmData[ 1 ].aOmg = 0.60424805F;
		this.mArmData[ 2 ].aOmg = -0.2746582F;
		this.mArmData[ 3 ].aOmg = 2.2521973F;
		this.mArmData[ 4 ].aOmg = -3.8452148F;
		this.mArmData[ 5 ].aOmg = 0.4119873F;
		this.mArmData[ 6 ].aOmg = -0.99975586F;
		this.mArmData[ 7 ].aOmg = 0.19226074F;

		this.mArmData[ 0 ].fLength = 8.0f;
		this.mArmData[ 1 ].fLength = 5.0f;
		this.mArmData[ 2 ].fLength = 3.0f;
		this.mArmData[ 3 ].fLength = 5.0f;
		this.mArmData[ 4 ].fLength = 4.0f;
		this.mArmData[ 5 ].fLength = 2.0f;
		this.mArmData[ 6 ].fLength = 1.5f;
		this.mArmData[ 7 ].fLength = 10.0f;

/*note
.F を付け忘れると実数扱いになる
*/
	}
}
