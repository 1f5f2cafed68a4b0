/*
 * Packs a MAJOR.MINOR.REVISION string into one int by zero-padding each part to three digits and
 * joining them, and unpacks it again. ToInt and ToString are inverses for parts 0 to 999, so
 * "1.2.3" becomes 1002003 and back. The per-part getters either parse a string directly or first
 * rebuild the string from a packed int. The two constants set the limits, and the largest result,
 * 999999999, still fits in an int.
 */
using UnityEngine;
using System;

public static class ApplicationVersion {
	//	MAJOR.MINOR.REVISION
	//	formatにとることのできるバージョン番号上限数
	private const int EACH_VERSION_NUM = 3; 
	//	formatにとることのできるバージョン番号上限桁数
	private const int EACH_VERSION_LIMIT_DIGIT = 3; 

	public static int ToInt(string version) {
		string[] versions = version.Split( '.' );

		if( versions.Length != ApplicationVersion.EACH_VERSION_NUM ) {
			throw new Exception( "invalid version string. each version num:" + ApplicationVersion.EACH_VERSION_NUM );
		}

		int[] nums = new int[ versions.Length ];
		for( int i = 0; i < nums.Length; i++ ) {
			nums[ i ] = int.Parse( versions[ i ] );
		}

		string ret = string.Empty;
		// digitLimit is 10^3 = 1000, so any part whose integer division by it is non-zero, such as
		// 1000, throws.
		int digitLimit = ApplicationVersion.Pow( 10, ApplicationVersion.EACH_VERSION_LIMIT_DIGIT );
		foreach( int i in nums ) {
			if( (i/digitLimit) > 0 ) {
				throw new Exception( "Each version limit " + ApplicationVersion.EACH_VERSION_LIMIT_DIGIT + "-digit" );
			}
			// Format "d3" left-pads with zeros, so 2 becomes "002" and the parts join without
			// separators.
			string zero = "d" + ApplicationVersion.EACH_VERSION_LIMIT_DIGIT.ToString();
			ret += i.ToString( zero );
		}

		return int.Parse( ret );
	}
	public static int ToIntMajor(int version) {
		return ApplicationVersion.ToIntMajor( ApplicationVersion.ToString( version ) );
	}
	public static int ToIntMajor(string version) {
		string[] versions = version.Split( '.' );
		int major = int.Parse( versions[0] );
		if( major >= 1000 ) {
			throw new Exception();
		}
		return major;
	}
	public static int ToIntMinor(int version) {
		return ApplicationVersion.ToIntMinor( ApplicationVersion.ToString( version ) );
	}
	public static int ToIntMinor(string version) {
		string[] versions = version.Split( '.' );
		int minor = int.Parse( versions[1] );
		if( minor >= 1000 ) {
			throw new Exception();
		}
		return minor;
	}
	public static int ToIntRevision(int version) {
		return ApplicationVersion.ToIntRevision( ApplicationVersion.ToString( version ) );
	}
	public static int ToIntRevision(string version) {
		string[] versions = version.Split( '.' );
		int revision = int.Parse( versions[2] );
		if( revision >= 1000 ) {
			throw new Exception();
		}
		return revision;
	}

	public static string ToString( int version ) {
		string[] strs = new string[ ApplicationVersion.EACH_VERSION_NUM ];
		for( int i = 0; i < ApplicationVersion.EACH_VERSION_NUM; i++ ) {
			// The divisor for part i is 10^(3*(2-i)): 1000000, then 1000, then 1. With 1002003
			// this peels off 1, then 2, then 3, and each is subtracted so the remainder feeds the
			// next part.
			int integer = ApplicationVersion.Pow( 10, ApplicationVersion.EACH_VERSION_LIMIT_DIGIT * ( ApplicationVersion.EACH_VERSION_NUM - ( i + 1 ) ) );
			int a = version / integer;
			strs[ i ] = a.ToString();
			version -= (a * integer);
		}

		string ret = string.Empty;
		for( int i = 0; i < ApplicationVersion.EACH_VERSION_NUM; i++ ) {
			ret += strs[ i ];
			if( i != (ApplicationVersion.EACH_VERSION_NUM - 1 ) ) {
				ret += ".";
			}
		}

		return ret;
	}

	/// <summary>
	/// Integer power by repeated multiplication for y of at least 1; here 0^0 returns 0, not 1.
	/// </summary>
	private static int Pow( int x, int y ) {
		if( x == 0 && y == 0 ) {
			return 0;
		}
		if( y == 0 ) {
			return 1;
		}
		int ret = x;
		for( int i = 0; i < y-1; i++ ) {
			ret *= x;
		}
		return ret;
	}
}
