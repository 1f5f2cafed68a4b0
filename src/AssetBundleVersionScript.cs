/*
 * Holds the asset bundle version table that the installer reads: each bundle file name maps to a
 * Version with its version number, byte size and CRC string. Export and Import convert the whole
 * object to and from JSON through JsonHelper.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleVersionScript {
	public const string NAME = "abver";  // データ取得時の名称
	public const string FILE_NAME = "abver.txt";  // データの定義ファイル名
	public const string ASSETBUNDLE_NAME = "abver.unity3d";  // バンドルファイル名
	public class Version {
		public Version() {}
		public Version( int version ) {
			this.version = version;
		}
		
		public int version = -1;  // バージョン番号
		public long size;  // サイズ
		public string uncompressHash;
		public string crc;  // バイナリのCRC
	}
	
	public int bundleVersion;
	public Dictionary<string,Version> table = new Dictionary<string, Version>();

	public void PrintVersion() {
	}

	/// <summary>
	/// A serializer exception yields null instead of propagating, so callers must check the result.
	/// </summary>
	public static string Export( AssetBundleVersionScript value, bool prettyPrint = false ) {
		try {
			return JsonHelper.Serialize( value, prettyPrint );
		} catch( System.Exception ) {
			return null;
		}
	}
	public static AssetBundleVersionScript Import( string value ) {
		try {
			return JsonHelper.Deserialize<AssetBundleVersionScript>( value );
		} catch( System.Exception ) {
			return null;
		}
	}
}
