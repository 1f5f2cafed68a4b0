/*
 * Shows one wing and one aero variant of a car by toggling descendants whose names carry a
 * type-set number and a part id, then recolors the car if its colors are already generated. The
 * last digit of the car type adjusts the requested id, and the remaining digits select the type
 * set.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class CarParts : MonoBehaviour {
		//目標となる名前
		public const string patWing = @"^Parts(?<tid>\d*)Wing_(?<id>\d+)\s*$";
		public const string patAero = @"^Parts(?<tid>\d*)Aero_(?<id>\d+)\s*$";
		//対象物から、マッチする要素だけ有効、それ以外は無効にする

		public void SelectWing(int wing_id, int carType) {
				//UIとモデルが0からしばしば衝突するので、+1して調整する
				int set_id = wing_id;

				// A type ending in 3 uses -1, which no digit-only name id can equal, so all wings
				// are hidden; a type ending in 2 shifts non-negative ids up by one.
				if(carType % 10 == 3) {
						//HIT
						set_id = -1;
				}
				else if(carType % 10 == 2) {
						//NRA
						if(set_id >= 0) {
								set_id++;
						}
				}
				// For carType 22 and wing 0, set_id is 1 and the type set is 2, enabling only
				// Parts2Wing_1 among the wing names.
				int typesetId = carType / 10;



				SelectParts(typesetId, set_id, new Regex(patWing));

				//カラーを変更
				CarColor colorr = gameObject.GetComponent<CarColor>();
				if(colorr != null && colorr.generated) {
						colorr.ChangeColor(-1, -1);
				}
		}

		public void SelectAero(int aero_id, int carType) {
				//UIとモデルが0からしばしば衝突するので、+1して調整する
				int set_id = aero_id;

				// A type ending in 3 shifts the aero id up by one.
				if(carType % 10 == 3) {
						//HIT
						set_id += 1;
				}
				int typesetId = carType / 10;

				SelectParts(typesetId, set_id, new Regex(patAero));

				//カラーを変更
				CarColor colorr = gameObject.GetComponent<CarColor>();
				if(colorr != null && colorr.generated) {
						colorr.ChangeColor(-1, aero_id);
				}
		}


		void SelectParts(int typesetId, int partsId, Regex reg) {

				Transform[] transform_list = GetComponentsInChildren<Transform>(true);

				foreach(Transform tr in transform_list) {
						//名称から判定。
						Match m = reg.Match(tr.name);
						if(m.Success) {
								//確実に#から始まる'数値'
								int idd = int.Parse(m.Groups["id"].Value);
								bool enabled = (idd == partsId);

								//もう一つ、クラス数値が含まれている-やりたくないなら、無しのパターンを追加して
								int typeId;
								// An empty tid fails TryParse and leaves 0, so names without a
								// type number belong to type set 0.
								int.TryParse(m.Groups["tid"].Value, out typeId);
								enabled = enabled && (typeId == typesetId);

								tr.gameObject.SetActive(enabled);
						}
				}
		}

}
