/*
 * Describes an Android device as a set of string fields plus a nested version record, and is
 * embedded in the Login and TopGetApiUrl request bodies.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	public class AndroidInfo
	{
		public class Version
		{
			public string codename;
			public string incremental;
			public string release;
			public string sdk;
			public int    sdk_int;
		}

		/// <summary>
		/// Creates version up front so callers can fill its fields without a null check; the outer
		/// string fields start as null.
		/// </summary>
		public AndroidInfo()
		{
			version = new Version();
		}
	
		public string unknown;
		public string board;
		public string bootloader;
		public string brand;
		public string cpu_abi;
		public string cpu_abi2;
		public string device;
		public string display;
		public string fingerprint;
		public string hardware;
		public string host;
		public string id;
		public string manufacturer;
		public string model;
		public string product;
		public string serial;
		public string tags;
		public string time;
		public string type;
		public string user;
		public Version version;
	}
}
