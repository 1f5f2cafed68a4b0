namespace AdvertiseService.Interface
{
	// 動画広告の種類
	public enum ADType { NONE, PARTS, RACEBONUS }

	// 動画広告の読み込み状態
	public enum LoadStatus { LOADING, SUCCESS, FAILURE }
}
