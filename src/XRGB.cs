/// <summary>
/// RGB の足し込み量 (0.0 ～ 1.0).
/// </summary>
[System.Serializable]
public struct XRGB
{
	public float r;
	public float g;
	public float b;
}
