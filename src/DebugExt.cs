/*
 * Editor-only assertion helpers; because of the Conditional attribute, calls to them are removed
 * when UNITY_EDITOR is not defined.
 */
using UnityEngine;
public static class DebugExt
{
    [System.Diagnostics.Conditional ("UNITY_EDITOR")]
    public static void Assert (bool condition, string message)
    {
        // Logs the message, then throws so that execution stops at the failed check.
        if (!condition)
        {
            Debug.LogError ("Assertion Failed!\n" + message);
            throw new System.Exception ();
        }
    }

    [System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public static void Assert(bool condition){}
}
