/*
 * Wraps GUILayout calls so that shared width options and toggle sizes grow with the static scale
 * factor. Button and TextField pass their options through getOption, which swaps each recognised
 * fixed-width option for a freshly scaled one. Toggle draws a bare checkbox plus a label-styled
 * button, and a click on either flips the value.
 */
using UnityEngine;
using System;

class GUILayoutEx : GUILayout
{
	public static GUILayoutOption	MaxWid40	= MaxWidth( 40);
	public static GUILayoutOption	MaxWid50	= MaxWidth( 50);
	public static GUILayoutOption	MaxWid70	= MaxWidth( 70);
	public static GUILayoutOption	MaxWid80	= MaxWidth( 80);
	public static GUILayoutOption	MaxWid100	= MaxWidth(100);
	public static GUILayoutOption	MaxWid120	= MaxWidth(120);
	
	/// <summary>
	/// Multiplier applied to widths, toggle size and label font size; at 1.0 every value passes
	/// through unchanged.
	/// </summary>
	public static float scale = 1.0f;
	
	public static bool Button(string label, params GUILayoutOption[] options)
	{
		GUILayoutOption[] ex	= getOption(options);
		
		if(ex != null)
			return GUILayout.Button(label, ex);
		return GUILayout.Button(label);
	}
	
	public static string TextField(string label, params GUILayoutOption[] options)
	{
		GUILayoutOption[] ex	= getOption(options);
		if(ex != null)
			return GUILayout.TextField(label, ex);
		return GUILayout.TextField(label);
	}
	
	public static bool Toggle(bool old, string label, params GUILayoutOption[] options)
	{
		GUIStyle toggleStyle = GUI.skin.toggle;
		
		toggleStyle.border	= new RectOffset( 0,  0,  0,  0);
		
		old	= GUILayout.Toggle( old, string.Empty, toggleStyle, GUILayout.MaxWidth(15 * scale), GUILayout.MaxHeight(19 * scale) );

		var	labelStyle		= GUI.skin.label;

		var	keep			= new Vector3( labelStyle.fontSize, labelStyle.fixedWidth, labelStyle.fixedHeight );
		
		// The label font grows with scale, e.g. scale 1.5 gives (int)(20 * 1.5) = 30. The old size
		// is held in keep and restored after drawing, because GUI.skin.label is shared by other
		// controls.
		labelStyle.fontSize		= (int)(20 * scale);
		labelStyle.fixedHeight	= GUI.skin.button.fixedHeight ;

		// Clicking the label counts as clicking the checkbox; the trailing spaces make the
		// clickable text wider.
		if(GUILayout.Button(label + "    ", labelStyle ))
			old	= !old;

		labelStyle.fontSize		= (int)keep.x;
		labelStyle.fixedHeight	= (int)keep.z ;
		
		return old;
	}
	
	private static GUILayoutOption[]	getOption(params GUILayoutOption[] options)
	{
		// Returning null makes callers fall back to the overload without options.
		if(options.Length == 0)
			return null;
		
		var	id	= 0;
		for(int i = 0;i < options.Length;i ++)
		{
			id	= 0;
			if(options[i].Equals(MaxWid40 ))
				id	= 40;
			else if(options[i].Equals(MaxWid50 ))
				id	= 50;
			else if(options[i].Equals(MaxWid70 ))
				id	= 70;
			else if(options[i].Equals(MaxWid80 ))
				id	= 80;
			else if(options[i].Equals(MaxWid100 ))
				id	= 100;
			
			// With scale 2, MaxWid50 becomes MaxWidth(100). Options matching none of the checked
			// constants stay as given. Replacements are written into the passed array itself.
			if(id != 0)
				options[i]	= GUILayout.MaxWidth((int)(id * scale));
		}
		return options;
	}
}
