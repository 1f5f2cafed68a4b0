/*
 * Moves a car along a PathScript without a physics body, by path progress (nowRate) and sideways
 * offset (nowOutRate). Subclasses supply Update and PostUpdate. Each frame PreUpdate must run
 * before CommonUpdate: PreUpdate resets the lateral force fields and recomputes them from path
 * curvature, speed and cornering ability. CommonUpdate then integrates the drift angle and
 * sideways speed, advances along the path, places and turns the transform, steers the wheels, and
 * writes the results back into raceCarInfo. Wheel-steering history is kept in static arrays, so it
 * is shared by every instance.
 */
using UnityEngine;

public abstract class CarMoveComponentScript {
	public RaceCarInformation raceCarInfo;

	public CarScript carScript;

	public string pathName;
	/// <summary>
	/// Filled in lazily from pathName by PreUpdate; CommonUpdate does nothing while it is still
	/// null.
	/// </summary>
	public PathScript path;

	/// <summary>
	/// コーナー時に掛かるコーナリングフォース
	/// </summary>
	public const float centeringForceCoeff = 10000.0f;
	
	//-- FixedUpdateから持ってきたもの
	/// <summary>
	/// Is the curve mode.
	/// isCurveMode==true なら、カーブモード.
	/// 直線時には強引なラインに戻すことはしない
	/// </summary>
	protected bool isCurveMode;

	/// <summary>
	/// Signed curvature estimate from calcInverseR, always strictly inside ±1/30.
	/// </summary>
	protected float invR;
	
	protected float centrifugalForce; //遠心力
	
	/// <summary>
	/// The side slip force.
	/// 横滑りの力
	/// </summary>
	protected float sideSlipForce;
	
	private const float SlowLimit = 0.3f;
	private const float SmoothLimit = 2f;

	/// <summary>
	/// Antiマークの意味でAntiSlipという言葉を使う
	/// 横滑りの勢いを相殺する力
	/// </summary>
	protected float antiSlipForceMax;
	
	/// <summary>
	/// The anti side slip force.
	/// 横滑りの勢いを相殺する力
	/// </summary>
	protected float antiSlipForce;
	
	//-- READ --
	/// <summary>
	/// The centering force.
	/// 車を素早く走らせるために、
	/// CenteringForceを利用して極力ラインから外れないようにする
	/// 加速度
	/// </summary>
	protected float centeringForce;

	/// <summary>
	/// The drift angle force.
	/// ドリフト方向への加速度
	/// Pathの方向に向けて車体方向を補正する力
	/// </summary>
	protected float driftAngleForce;
	
	/// <summary>
	/// The maximum on drift.
	/// ボタンを離せば回転が終わる速度
	/// アクセルキーを離しても、ドリフトキーを離しても、旋回が終わるときのドリフト速度
	/// </summary>
	public float driftOnAngleSpeedCoeff = 15;
	
	/// <summary>
	/// The maximum of keyOff drift.
	/// </summary>
	public float driftOffAngleSpeedCoeff = 8;
	
	/// <summary>
	/// The drift angle speed damping coeff.
	/// 常にドリフト角速度にダンピングがかかるようにする Driftの回転の減速度
	/// </summary>
	public float driftAngleSpeedDampingCoeff = 4f;
	
	/// <summary>
	/// The side slip decrease coeff.
	/// 常に横滑り力にダンピングがかかるようにする
	/// </summary>
	public float sideSlipDecreaseCoeff = 4f;
	
	/// <summary>
	/// When false, CommonUpdate springs driftAngle back towards zero; this class only reads it.
	/// </summary>
	protected bool isOnDriftButton;

	protected bool isOnDriftButtonOld;

	/// <summary>
	/// Set once in the constructor and combined by calcMaxAntiSideSlipForce.
	/// </summary>
	private readonly float minAntiSideSlipForce;
	private readonly float maxAntiSideSlipForce;

	/// <summary>
	/// Static, so shared by all cars: slot 0 is the player car and slot 1 is every other car. Each
	/// slot holds the pivot position from the previous frame and from this frame, plus the last
	/// wheel steer angle.
	/// </summary>
	protected static Vector3[][] pivotPosiss = new Vector3[2][];
	protected static float[] steerAngles = new float[2];
	
	/// <summary>
	/// Looked up on the first frame that the drift-pivot steering runs, then reused.
	/// </summary>
	private CarWheels carwheels;

	public ICarMoveAI carMoveAi { get; set; }
	
	/// <summary>
	/// The forces have the form v·r²/m. With the constants below they come to about 904 (min) and
	/// about 160,751 (max).
	/// </summary>
	public CarMoveComponentScript() {
		var v = 1000.0f;
		var m = 30.0f;
		var r = 75.0f / 3.6f / 4.0f;
		var r2 = 250.0f / 3.6f;
		minAntiSideSlipForce = v * Mathf.Pow(r, 2.0f) / m;
		maxAntiSideSlipForce = v * Mathf.Pow(r2, 2.0f) / m;
	}

	public abstract void Update();

	public abstract void PostUpdate();

	public virtual void OnEnable() {}
	
	public virtual void OnDisable() {}
	
	public virtual void OnGUI() {}

	public virtual void OnDriftButton() {}

	public virtual void OffDriftButton() {}

	public virtual void OnNitroButton() {}

	public virtual void OnAccelButton() {}

	public virtual void OffAccelButton() {}

	/// <summary>
	/// If the path cannot be resolved, it returns before the reset. The force fields then keep last
	/// frame's values.
	/// </summary>
	public void PreUpdate() {
		if(path == null) {
			if(pathName == null) {
				return;
			} else {
				path = PathScript.GetPath(pathName);
				if(path == null) {
					return;
				}
			}
		}
		
		// Zeroed every frame so that no force carries over to the next frame.
		invR = 0.0f;
		centrifugalForce = 0.0f;
		sideSlipForce = 0.0f;
		antiSlipForce = 0.0f;
		centeringForce = 0.0f;
		driftAngleForce = 0.0f;
		
		var nowOutRate = raceCarInfo.nowOutRate;
		invR = calcInverseR();
		// Example: mass 1, speed 10, invR 0.01 gives 1. With corneringAbility 1, sideSlipForce
		// becomes -0.5, because higher ability halves it.
		centrifugalForce = carScript.mass * Mathf.Pow(carScript.speed, 2.0f) * invR;
		sideSlipForce = -centrifugalForce;
		sideSlipForce *= 1.0f - carScript.corneringAbility * 0.5f;

		antiSlipForceMax = calcMaxAntiSideSlipForce(carScript.corneringAbility);
		// This pushes against the slip at full strength. Mathf.Sign(0) is 1, so a zero slip gives
		// -max here, but CommonUpdate clamps it back to 0.
		antiSlipForce = -antiSlipForceMax * Mathf.Sign(sideSlipForce);
		
		// Example: outRate 0.3 gives centeringForce -6000. Offsets beyond ±0.5 are capped at
		// ∓10000.
		var limitNowOutRate = Mathf.Clamp(nowOutRate, -0.5f, 0.5f);
		var centeringForceScale = centeringForceCoeff * 2.0f;
		centeringForce = -limitNowOutRate * centeringForceScale;
	}
	
	/// <summary>
	/// The drift step below is Euler integration. When the drift button is held, driftAngleForce
	/// keeps whatever it held after PreUpdate's reset. Damping always opposes driftAngleSpeed.
	/// </summary>
	public void CommonUpdate() {
		if(path == null) {
			return;
		}

		// A zero step is skipped because the pivot speed below divides by deltaTime.
		var deltaTime = Time.deltaTime;
		if(deltaTime == 0.0f) {
			return;
		}
		
		// ゴール到達後の減速処理を追加
		if(raceCarInfo.nowNosePosRate >= 0.9999999f) {
			// 減速モード
			carScript.accel = 0;
		}

		// 画面外にまで出しちゃった時
		if(Mathf.Abs(raceCarInfo.nowOutRate) > 0.98f) {
			// Looked up on every frame in which the car stays past ±0.98 of its offset range.
			CarSuspension carSuspension = carScript.gameObject.GetComponent<CarSuspension>();
			
			if(carSuspension != null) {
				carSuspension.SendMessage("EnableBodyShake");
			}
		}

		// ドリフトボタンを押してないとき、
		if(!isOnDriftButton) {
			// ドリフト角度に対する修正
			driftAngleForce = (0.0f - carScript.driftAngle) * driftOffAngleSpeedCoeff;
		}
		
		// ドリフト角速度に対する修正
		var driftAngleSpeedDampingForce = -carScript.driftAngleSpeed * driftAngleSpeedDampingCoeff;
		
		// ドリフト角速度
		carScript.driftAngleSpeed += (driftAngleForce + driftAngleSpeedDampingForce) * deltaTime;
		
		// ドリフト角度
		carScript.driftAngle += carScript.driftAngleSpeed * deltaTime;
		
		// 位置決定
		float centeringAndDriftAngleForce;
		float newRate, newOutRate;
		Vector3 axis;
		float angle;

		centeringAndDriftAngleForce = 0.0f;
		// Progress advances by speed·deltaTime, measured at the current sideways offset.
		newRate = path.IteratePathPosisionRatio(raceCarInfo.nowRate, raceCarInfo.nowOutRate, carScript.speed * deltaTime);
		if(Mathf.Sign(centeringAndDriftAngleForce) == Mathf.Sign(centeringForce) &&
			Mathf.Abs(centeringAndDriftAngleForce) > Mathf.Abs(centeringForce)) {
			centeringForce = 0.0f;
		}
		// Limited to the size of sideSlipForce so it can cancel the slip but never reverse it.
		antiSlipForce = Mathf.Clamp(antiSlipForce, -Mathf.Abs(sideSlipForce), Mathf.Abs(sideSlipForce));
		centeringAndDriftAngleForce = sideSlipForce + antiSlipForce + centeringForce;

		var sideSlipAccel = centeringAndDriftAngleForce / carScript.mass;
		// The drag grows with sideOffsetSpeed, so with a constant force the speed settles at
		// sideSlipAccel / sideSlipDecreaseCoeff.
		var sideSlipDecreaseAccel = carScript.sideOffsetSpeed * sideSlipDecreaseCoeff;
		// 17-03-28 横滑り修正適用/微調整
		carScript.sideOffsetSpeed += (sideSlipAccel - sideSlipDecreaseAccel)* deltaTime;

		newOutRate = raceCarInfo.nowOutRate + carScript.sideOffsetSpeed * deltaTime * carScript.sideOffsetSpeedCoeff;
		// Clamping keeps the car within the path's width range of -1..1.
		newOutRate = Mathf.Clamp(newOutRate, -1.0f, 1.0f);
		Vector3 newPosition;
		// Gives the slope rotation at the new rate, expressed as an angle about an axis with
		// non-negative y.
		var ret = GetAxisAndAngleOfPath(newRate, out axis, out angle);

        if (path.pathSource.enableSlope) {
			// The centering term tilts the heading slightly (10000 × 0.0001 = 1 degree). Drift
			// goes to the pivot if there is one, otherwise to the body angle.
			var sum = carScript.driftAngle + centeringForce * 0.0001f;
            if(carScript.driftPivot != null) {
                carScript.driftPivot.transform.localRotation = Quaternion.AngleAxis(sum, Vector3.up);
            } else {
                angle += sum;
            }
            carScript.rotationAngle = angle;
            newPosition = path.GetPoint(newRate, newOutRate);
            carScript.gameObject.transform.position = newPosition;
            carScript.gameObject.transform.rotation = Quaternion.AngleAxis(carScript.rotationAngle, axis);
        } else {
            angle += centeringForce * 0.0001f;
            if(carScript.driftPivot != null) {
                carScript.driftPivot.transform.localRotation = Quaternion.AngleAxis(carScript.driftAngle, Vector3.up);
            } else {
                angle += carScript.driftAngle;
            }
            // Wraps into ±180 so the turn takes the short way. Example: rotationAngle 350 and
            // target 10 give -340, which becomes +20.
            var directionDiff = angle - carScript.rotationAngle;
            if(directionDiff > 180.0f) {
                directionDiff -= 360.0f;
            }
            if(directionDiff < -180.0f) {
                directionDiff += 360.0f;
            }

            // Moves half the remaining turn each frame. Continuing the example, 350 + 10 = 360,
            // which wraps to 0.
            var am = carScript.rotationAngle + directionDiff  * 0.5f;
            if(am < 0.0f) {
                am += 360.0f;
            }
            if(am >= 360.0f) {
                am -= 360.0f;
            }

            carScript.rotationAngle = am;
            newPosition = path.GetPoint(newRate, newOutRate);
            // A flat track keeps the car at height 0.
            newPosition.y = 0;
            carScript.gameObject.transform.position = newPosition;
            carScript.gameObject.transform.rotation = Quaternion.AngleAxis(carScript.rotationAngle, Vector3.up);
        }

        if (carScript.driftPivot != null)
        {
            //各CarMoveScriptからのUpdateのみなので、OnDriftCallback等が取れなくなって計算が変になる。
            var wheelpivot = carScript.driftPivot.transform;
            // Player and non-player cars use separate slots, but all non-player cars share one
            // slot.
            var playerno = carScript.isPlayer ? 0 : 1;
            var wpos = wheelpivot.position;
            wpos.y = 0;

            // The first use seeds both stored positions with the current one, so the first speed
            // is zero.
            if (pivotPosiss[playerno] == null)
            {
                pivotPosiss[playerno] = new Vector3[] { wpos, wpos };
                steerAngles[playerno] = 0;
            }

            var posiss = pivotPosiss[playerno];
            var wangle = steerAngles[playerno];

            // Shifts last frame's position into slot 0 before storing this frame's, so x1 - x0 is
            // the pivot's motion this frame.
            var x0 = posiss[0] = posiss[1];
            posiss[1] = wpos;
            var x1 = posiss[1];

            Debug.Assert(deltaTime > 0.00001f);
            var v = (x1 - x0).magnitude / deltaTime;

            Vector3 begin =  wheelpivot.forward, end = (x1 - x0);

            float angle2;
            // Below 0.3 units per second the direction of motion is unreliable, so the target
            // steer angle is straight ahead.
            if (v < SlowLimit)
            {
                //0を返す
                angle2 = 0;
            }
            else
            {
                // Headings in the horizontal plane. The steer angle is the difference between the
                // direction of motion and the way the pivot faces.
                var ahd = -Mathf.Atan2(-begin.x, begin.z) * Mathf.Rad2Deg;
                var ahd2 = -Mathf.Atan2(-end.x, end.z) * Mathf.Rad2Deg;
                angle2 = ahd2 - ahd; ;
            }

            // Moves the target to the equivalent angle nearest the current one. Example: wangle
            // 170 and target -175 give 15, so the target becomes 185.
            var regularAngle1 = Mathf.Repeat(angle2 - wangle, 360f);
            if (regularAngle1 >= 180f) regularAngle1 -= 360f;
            angle2 = wangle + regularAngle1;


            if (carwheels == null) {
                carwheels = carScript.GetComponent<CarWheels>();
            }

            //接線ベクトルの計算、微分方程式の計算(Euler法)
            var lerp = 10f;
            // Exponential smoothing. At deltaTime 0.02 it covers 20% of the gap, and it snaps once
            // deltaTime reaches 0.1.
            wangle = wangle + (angle2 - wangle) * Mathf.Clamp01(deltaTime * lerp);
            carwheels.SetSteerAngle(wangle, true);

            steerAngles[playerno] = wangle;


        }
		
		// Stores this frame's position, offset, drift and speed; the next PreUpdate reads nowRate
		// and nowOutRate from here.
		raceCarInfo.UpdateInformation(
			path,
			RaceDatabase.instance.raceTime,
			newRate,
			carScript.CalcNoseOffset(newRate, newOutRate, carScript.driftAngle),
			newOutRate,
			carScript.driftAngle,
			isCurveMode,
			carScript.speed);
	}


	private float smooth(float toMoveX)
	{
		//相手への距離が２以下なら滑らかに到達したい
		//２以下は何でも距離平均化で丸める
		//２以下から滑らかに　　０から丸める　

		if (toMoveX <= -SmoothLimit) {
			toMoveX = 0;
		} else if (toMoveX <= SmoothLimit) {
			var no = (toMoveX + SmoothLimit) / (SmoothLimit * 2);
			toMoveX = no * no * 2;
		}
		return toMoveX;
	}

	private float qubic(float x) {
		var t = 2 * x;
		var t2 = t * t;
		var t3 = t2 * t;
		return -t3 / 4  + 0.75f * t2;
	}

	private float invR2weight(bool isLeft) {
		var sign = isLeft ? -1 : 1;
		var v = sign * invR / 0.02f;
		float n;
		if(v <= 0) {
			n = 0;
		} else if(v >= 1) {
			n = 1;
		} else {
			n = qubic(v);
		}
		var weightForce = sign * Mathf.Lerp(1.5f, 1.0f, n);
		return weightForce;
	}

	private float approx(float fi) {
		return ((float)System.Math.Round(fi, 4));
	}

	/// <summary>
	/// A near-zero slope yields no rotation. Otherwise a downward axis is flipped and the angle
	/// becomes 360 - angle, so the rotation stays the same. It returns true when this flip
	/// happened.
	/// </summary>
	protected bool GetAxisAndAngleOfPath(float rate, out Vector3 axis, out float angle) {
		var invert = false;
		var slope = path.GetSlope(rate);
		if(slope.magnitude < 0.001f) {
			axis = Vector3.up;
			angle = 0.0f;
			return false;
		}
		var quaternion = Quaternion.LookRotation(slope);
		quaternion.ToAngleAxis(out angle, out axis);
		
		if(axis.y < 0.0f) {
			axis.Scale(new Vector3(-1.0f, -1.0f, -1.0f));
			angle = 360.0f - angle;
			invert = true;
		}
		return invert;
	}

	protected void GetAxisAndAngleOfPath_forCalcInverseR(float rate, out float angle) {
		var slope = path.GetSlope(rate);
		// Dropping y leaves a rotation purely about the vertical axis, so the result is a heading
		// in [0, 360).
		slope.y = 0;
		if(slope.magnitude < 0.001f) {
			angle = 0.0f;
			return;
		}
		var quaternion = Quaternion.LookRotation(slope);
		Vector3 axis;
		quaternion.ToAngleAxis(out angle, out axis);
		
		if(axis.y < 0.0f) {
			angle = 360.0f - angle;
		}
	}

	/// <summary>
	/// Compares headings 2.5 units before and after nowRate and wraps the change into ±180. It maps
	/// the change through arctangent into (-1, 1) and divides by 30. Example: a 5-degree change
	/// gives atan(1)/(π/2) = 0.5, so 0.5 / 30 ≈ 0.0167.
	/// </summary>
	protected float calcInverseR() {
		float c;
		// Pathのノードの長さがバラバラのため、一定のセンチメートルを中央値に取る
		var TH_CM = 5;
		// Clamping at the ends of the path shortens the sampled span there.
		var targetR1 = Mathf.Clamp01(raceCarInfo.nowRate - TH_CM * 0.5f / path.GetLength());
		var targetR2 = Mathf.Clamp01(raceCarInfo.nowRate + TH_CM * 0.5f / path.GetLength());
		float a1, a2;
		GetAxisAndAngleOfPath_forCalcInverseR(targetR1, out a1);
		GetAxisAndAngleOfPath_forCalcInverseR(targetR2, out a2);
		var dAngle = a2 - a1;
		if(dAngle > 180.0f) {
			dAngle -= 360.0f;
		}
		if(dAngle < -180.0f) {
			dAngle += 360.0f;
		}

		var DIV = 30;
		var ARC = 0.2f;
		c = Mathf.Atan(dAngle * ARC) / (Mathf.PI / 2);
		c = c * (1f / DIV);

		return c;
	}

	/// <summary>
	/// Grows linearly with corneringAbility. Example: an ability of 0.5 gives about 904 + 80,376 =
	/// 81,280.
	/// </summary>
	protected float calcMaxAntiSideSlipForce(float corneringAbility) {
		var lowerSpeed = minAntiSideSlipForce;
		var higherSpeed = maxAntiSideSlipForce;
		var ret = lowerSpeed + higherSpeed * corneringAbility;
		return ret;
	}
}
