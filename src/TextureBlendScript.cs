using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 車体のテクスチャ (ボディ, ボンネット) とステッカーの合成. 絵は空なので、合成するものは無い.
/// </summary>
public class TextureBlendScript : MonoBehaviour
{
	public static int anisoLevel = 1;	// 生成するテクスチャの異方性フィルタ

	public List<string> TextureSizes = new List<string>();	// "キー:サイズ"
	public List<string> PartsNames = new List<string>();	// "キー:パーツ名"
	public bool isGarageMirrorCar = false;
	private bool stickerOn = true;

	// ステッカーの有無を変えたら true (作り直しが必要).
	public bool EnableSticker(bool on)
	{
		bool changed = (stickerOn != on);
		stickerOn = on;
		return changed;
	}

	public bool GenarateAll(bool body2bonnet)
	{
		return true;
	}
}
