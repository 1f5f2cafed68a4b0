namespace JalvoDex.Schema
{
	// ViewJson/PartsPowerUp.cs が using JalvoDex.Schema で参照する
	public static class PartsConsts
	{
		// parts.kind の値。1 は車アクティベーション用パーツ (Converter.cs)。Material の値はデータに無いので 2 とする
		public enum Kind
		{
			Material = 2,
		}
	}
}
