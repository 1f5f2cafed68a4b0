/*
 * Builds, once per car, a box in local space from the BoxColliders under the car's
 * LensFlareCollider child and stores its eight corners. If no such box is found, it uses fixed
 * extents and takes the car itself as the reference transform. LookAtCameraScript later places
 * these stored corners in the world with the reference transform's rotation and position each
 * frame, so the bounds are not rebuilt from colliders.
 */
using System;
using UnityEngine;

// BoundingBoxは車がリアルタイムに動くため、そのたびに再計算するのは糞重いと考えます。
// なので毎フレームテラーで回るフレームだけ状態で各車の見かけの車の状態をbounding volumeで記録しておくオブジェクトを作成。
// 現時点ではレイシングゲームなのでほぼほぼ動くのは前後のみと判断して前後だけ状態を覚えておくという仕様でまとめてみました。
public class CarBoundingVolume
{
	public readonly GameObject car;
	public readonly GameObject LensFlareCollider;
	/// <summary>
	/// These start inverted, so the first corner seen replaces both values. They only form a real
	/// range once at least one box has been added, which is what detected tracks.
	/// </summary>
	public readonly float[] mins = {Single.MaxValue, Single.MaxValue, Single.MaxValue};
	public readonly float[] maxs = {Single.MinValue, Single.MinValue, Single.MinValue};
	/// <summary>
	/// Corner i takes the max on x when bit 0 of i is set, on y for bit 1, and on z for bit 2. For
	/// example, index 5 (binary 101) is (max x, min y, max z).
	/// </summary>
	public readonly Vector3[] verteces = new Vector3[8];

	public CarBoundingVolume(GameObject car_) {
		this.car = car_;
		this.LensFlareCollider = UtilValsarel.FindPartByName(car, "LensFlareCollider",false,false,false);

		bool		detected = false;
		if( this.LensFlareCollider != null ){
			// LensFlareColliderには正確なものがないので、現在のオブジェクトから
			// 取れる最小の物を使う
			foreach( Transform cld in this.LensFlareCollider.transform ){
				GameObject cldObj = cld.gameObject;
				if( cldObj == null ){
					continue;
				}

				BoxCollider box = cldObj.GetComponent<BoxCollider>();
				if( box == null ){
					continue;
				}

				// 正しいスケールを獲得する( 親のスケールをすべて掛け合わせる)
				Vector3			scale = cld.localScale;
				Transform		current = cld;
				Transform		parent = null;
				// Multiplies in the localScale of every ancestor up to the root, ignoring
				// rotation. For example, a child scale of 2 under a parent scale of 0.5 gives 1.
				while( (parent = current.parent) != null ){
					scale.x *= parent.localScale.x;
					scale.y *= parent.localScale.y;
					scale.z *= parent.localScale.z;
					current = parent;
				}

				float dx = box.size.x/2.0f*scale.x;		// 半分でサイズが出るがさらにoffsetがあるのでちょうど
				float dy = box.size.y/2.0f*scale.y;
				float dz = box.size.z/2.0f*scale.z;
				for(int i=0; i<8; i++ )
				{
					// 正しい中央位置を獲得する
					Vector3 cldPos = cld.localPosition + box.center;
					// Uses the same bit pattern as the final corner loop: ±half-size around the
					// collider center in the LensFlareCollider's local frame. Every box found
					// widens one shared min/max box, so several colliders merge into one enclosing
					// volume.
					Vector3 pos = new Vector3((i & 1)==0 ? -dx : dx,
											  (i & 2)==0 ? -dy : dy,
											  (i & 4)==0 ? -dz : dz ) + cldPos;
					for(int k=0; k<3; k++) {
						if(this.mins[k] > pos[k])this.mins[k] = pos[k];
						if(this.maxs[k] < pos[k])this.maxs[k] = pos[k];
					}
				}
				detected = true;		// 検出成功
			}
		}

		if( !detected ){
			// 代わりとして、見つからない場合、必ず外円から写る値をセットする
			this.LensFlareCollider = car;
			this.mins[0] = -0.85f;this.maxs[0]=0.86f;
			this.mins[1] =  0.07000002f;this.maxs[1]=1.41f;
			this.mins[2] = -2.19f;this.maxs[2]=2.19f;
		}

		for(int i=0; i<8; i++) {
			Vector3 pos = new Vector3((i & 1)==0 ? this.mins[0] : this.maxs[0],
									  (i & 2)==0 ? this.mins[1] : this.maxs[1],
									  (i & 4)==0 ? this.mins[2] : this.maxs[2]);
			verteces[i] = pos;
		}
	}
}
