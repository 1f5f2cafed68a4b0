/*
 * Builds the drift-corner rows on the race result screen and fills in their results.
 * CreateCornerItems reuses the existing row as corner 1 and clones it for the rest, naming each
 * "Corner" plus its number. SetupCornerResult later finds a row under the grid by that name.
 */
using UnityEngine;

public class UIRaceResultDetailScript : MonoBehaviour
{
	[SerializeField]
	private GameObject	objectCornerItem;
	[SerializeField]
	private GameObject	objectGrid;

	// コーナー数の設定
	public void CreateCornerItems(int num)
	{
		// Zero or negative counts just hide the template row.
		if(1 > num)
		{
			objectCornerItem.SetActive(false);
		}
		else
		{
			// 1番目は生成ずみのオブジェクトをそのまま使用する
			objectCornerItem.name = UIRaceResultDriftCornerScript.GetGameObjectName(1);
			this.setCornerNo(objectCornerItem, 1);

			// 2番目以降は生成物を元に増やす
			if(1 < num)
			{
				UIGrid grid = objectGrid.GetComponent<UIGrid>();
				float offset = grid.cellHeight;
				Vector3 position = objectCornerItem.transform.localPosition;
				Quaternion rotation = objectCornerItem.transform.localRotation;
				Vector3 scale = objectCornerItem.transform.localScale;
					
				for(int i = 2; i <= num; i++)
				{
					GameObject gameObject = (GameObject)Instantiate(objectCornerItem);
					gameObject.name = UIRaceResultDriftCornerScript.GetGameObjectName(i);
					
					Transform transform = gameObject.transform;
					transform.parent = objectGrid.transform;
					// Each clone sits one cell below the previous one. With a cell height of 40
					// and the template at y = 0, corners 2 and 3 go to -40 and -80 before the grid
					// repositions them.
					position.y -= offset;
					transform.localPosition = position;
					transform.localRotation = rotation;
					transform.localScale = scale;

					this.setCornerNo(gameObject, i);
				}

				grid.repositionNow = true;
			}
		}
	}
	
	// コーナー結果の設定
	public void SetupCornerResult(int no, string inEval, string inDiff, string outEval, string outDiff)
	{
		// A corner number with no matching row is ignored.
		Transform transform = objectGrid.transform.FindChild(UIRaceResultDriftCornerScript.GetGameObjectName(no));
		if(transform != null)
		{
			UIRaceResultDriftCornerScript script = transform.GetComponent<UIRaceResultDriftCornerScript>();
			script.SetupResult(inEval, inDiff, outEval, outDiff);
		}
	}

	// コーナー番号設定
	private void setCornerNo(GameObject obj, int no)
	{
		UIRaceResultDriftCornerScript script = obj.GetComponent<UIRaceResultDriftCornerScript>();
		script.SetCornerNo(no);
	}
}
