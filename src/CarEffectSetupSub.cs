/*
 * Chooses which tagged children count as special for the current aero part and car class, then
 * reports every tagged child through the match or no-match callback. The first pass matches child
 * names against patAero, whose groups 1 to 3 give a name pattern, an optional class digit and a
 * part id. The second pass tests each tagged name against the chosen pattern, falling back to
 * patCommon.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using System;

public class CarEffectSetupSub
{
	public delegate void onMatch( GameObject obj, System.Object param );
	public delegate void onNotMatch( GameObject obj, System.Object param );


	/*
	 * name の検査ルール例（ext:"do_[xx][0-9][0-9][0-9][0-9]"）
	 * [xx][0-9][0-9][0-9][0-9][0-9]		common
	 * [xx][cartype][0-9][0-9][0-9][0-9]	specialize
	 */

	/// <summary>
	/// 各車エフェクトのオブジェクトを取得する	
	/// carType = 11, ふつう
	/// carType = 21, かるい
	/// carType = 31, ハイグリ
	/// carType = 41, ハイグリ
	/// </summary>
	public static void exec(
			 Transform [] childs
			, int aeroId, int carType, string patAero, string patCommon
			, string targetTag
			, onMatch onMatchCB, System.Object onMatchCBParam
			, onNotMatch onNotMatchCB, System.Object onNotMatchCBParam
		){

		string pat = null;

		// 特殊なものは
		// ・10の位は車格(1ふつう、2かるい、3ハイグリ(01)、4ハイグリ(03))
		// ・1の位はParts番号（1エアロ1,2エアロ2...）
		Regex parts = new Regex( patAero );
		// For example, carType 31 gives code 3 and id aeroId, while carType 43 gives code 4 and id
		// aeroId + 1.
		int code = carType / 10;	// 1ふつう、2かるい、3ハイグリ、4ハイグリGII
		int id = (carType % 10) == 3 ? aeroId + 1 : aeroId; // ハイグリ０１はPartsId3に対して、ハイグリ0３はPartsId4となっている
		foreach (Transform trans in childs) {
			GameObject current = trans.gameObject;
			if( current.tag == targetTag ) {
				// 特殊なものか検査
				//  0: match
				//  1: target
				//  2: type
				//  3: id
				Match m = parts.Match( trans.name );
				if( m.Success ) {
					// patAero must capture digits in group 3, and in group 2 when it is non-empty,
					// or int.Parse throws.
					if( int.Parse( m.Groups[3].Value ) == id ) {
						string target = m.Groups[1].Value;
						string type = m.Groups[2].Value;
						// A match without a class digit is generic: the first one is kept but can
						// be overridden. A class match equal to code wins at once and ends the
						// scan.
						if( type == string.Empty ) {
							if( pat == null ) {
								pat = target;
							}
						} else {
							if( int.Parse( type ) == code ) {
								pat = target;
								break;	//	特殊な物見つかっちゃったならもう探さない
							}
						}
					}
				}
			}
		}

		// 特殊なものがなければ共通
		if(	pat == null ) {
			pat = patCommon;
		}

		// 対象となるcolliderを制御
		foreach (Transform trans in childs) {
			GameObject current = trans.gameObject;
			if( current.tag == targetTag ) {
				// マッチすれば特殊扱い
				//
				if( Regex.IsMatch( trans.name, pat ) )
				{
					if(onMatchCB != null)
					{
						onMatchCB(current,onMatchCBParam);
					}
				}
				else
				{
					// マッチしないものはどうでもいい

					if(onNotMatchCB != null)
					{
						onNotMatchCB(current,onNotMatchCBParam);
					}
				}
			}
		}

	}
}
