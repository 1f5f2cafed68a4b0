// Stand-in for Unity's Android JNI bridge (not the engine): the host is not Android, so there is no Java VM to call.
using System;

namespace UnityEngine
{
	public struct jvalue { }

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => throw new NotSupportedException("AndroidJNI: no Java VM on this platform");
		public static IntPtr NewGlobalRef(IntPtr obj) => throw new NotSupportedException("AndroidJNI: no Java VM on this platform");
		public static IntPtr GetStaticMethodID(IntPtr cls, string name, string sig) => throw new NotSupportedException("AndroidJNI: no Java VM on this platform");
		public static long CallStaticLongMethod(IntPtr cls, IntPtr method, jvalue[] args) => throw new NotSupportedException("AndroidJNI: no Java VM on this platform");
		// No Java VM to attach a thread to; 0 is JNI_OK.
		public static int AttachCurrentThread() { return 0; }
		// Releasing is a no-op (nothing was made); it may run from a finalizer.
		public static void DeleteGlobalRef(IntPtr obj) { }
	}

	public static class AndroidJNIHelper
	{
		public static jvalue[] CreateJNIArgArray(object[] args) => throw new NotSupportedException("AndroidJNI: no Java VM on this platform");
		/// <summary>
		/// This frees nothing, unlike Unity, which deletes the JNI references the array made.
		/// </summary>
		public static void DeleteJNIArgArray(object[] args, jvalue[] jargs) { }
	}
}
