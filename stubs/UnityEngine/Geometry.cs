// Stand-in for Unity's UnityEngine.Rect, RectOffset, LayerMask (not the engine): plain value holders.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };

		// Unity's built-in layers; the project's own layer names get the user layers 8..31 as they are first asked for
		// (the project's layer table is not part of the source).
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		public static int NameToLayer(string name)
		{
			int i = layers.IndexOf(name);
			if (i < 0 && layers.Count < 32) { layers.Add(name); i = layers.Count - 1; }
			return i;
		}
	}
}
