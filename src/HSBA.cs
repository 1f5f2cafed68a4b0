/*
 * Keeps a colour as hue, saturation, brightness and alpha, all on a 0..1 scale, so its hue can be
 * shifted and its saturation or brightness scaled before it is turned back into a Unity Color. The
 * constructor converts once from RGBA, the modifiers edit the stored array, and ToColor converts
 * back.
 */
using UnityEngine;

public class HSBA {
	private Color rgba;
	/// <summary>
	/// Index 0 is hue, 1 saturation, 2 brightness, 3 alpha; the indexer exposes the same order.
	/// </summary>
	private float[] hsbaArray;

	public HSBA(Color rgba_) {
		this.rgba = rgba_;
		this.hsbaArray = RGBA2HSBA(this.rgba.r, this.rgba.g, this.rgba.b, this.rgba.a);
	}

	public float h {get{return this.hsbaArray[0];}}
	public float s {get{return this.hsbaArray[1];}}
	public float b {get{return this.hsbaArray[2];}}
	public float a {get{return this.hsbaArray[3];}}
	
	public float this[int i] {get{return this.hsbaArray[i];}}
	
	/// <summary>
	/// Hue is not wrapped here; ToColor wraps it, so 0.9 plus 0.2 is stored as 1.1 and rendered as
	/// hue 0.1.
	/// </summary>
	public void AddHue(float add) {
		this.hsbaArray[0] += add;
	}
	
	/// <summary>
	/// The result is clamped to 0..1; for example 0.8 * 1.5 + 0 gives 1.
	/// </summary>
	public void ModifySaturation(float mul, float add) {
		this.hsbaArray[1] = Mathf.Clamp01(this.hsbaArray[1] * mul + add);
	}
	public void ModifyBrightness(float mul, float add) {
		this.hsbaArray[2] = Mathf.Clamp01(this.hsbaArray[2] * mul + add);
	}
	
	public Color ToColor() {
		float[] c = HSBA2RGBA(this.hsbaArray[0], this.hsbaArray[1], this.hsbaArray[2], this.hsbaArray[3]);
		return new Color(c[0], c[1], c[2], c[3]);
	}
	
	/// <summary>
	/// RGBAの値をHSBAに置き換えます
	/// </summary>
	/// <returns>HSBAの値を含むFloat配列</returns>
	/// <param name="r">float:Rの値</param>
	/// <param name="g">Green value</param>
	/// <param name="b">Blue value</param>
	/// <param name="a">Alfa value</param>
	public static float[] RGBA2HSBA(float r, float g, float b, float a = 1f) {
		// Brightness is the largest channel, and saturation is the max-min spread divided by it,
		// or 0 for black.
		float h, s, br;
		// R=G=Bの場合は色相を0とする
		float m;
		float x = 0.0f;
		float d = 0.0f;
		m = (r > g ? r : g);
		if (b > m) {
			m = b;
		}
		
		d = (r < g ? r : g);
		if (b < d) {
			d = b;
		}
		
		br = m;
		
		d = m - d;
		
		if (m != 0.0f) {
			s = d / m;
		} else {
			s = 0.0f;
		}
		// For greys the spread is 0, so hue is fixed at 0 and no division by the spread happens.
		if (s == 0.0f) {
			h = 0.0f;
		} else {
			// Each channel's distance from the max, divided by the spread, decides the position
			// inside the sector.
			float r_ = (m - r) / d;
			float g_ = (m - g) / d;
			float b_ = (m - b) / d;
			if (r == m) {
				h = b_ - g_;
			} else if (g == m) {
				h = 2f + r_ - b_;
			} else {
				h = 4f + g_ - r_;
			}
			// Sectors 0, 2 and 4 (red, green, blue max) are divided by 6 into 0..1: pure red gives
			// 0, pure green 2/6 ≈ 0.333, and pure blue 4/6 ≈ 0.667.
			h /= 6f;
			if (h < 0f) {
				h += 1f;
			}
		}
		return new float[]{h, s, br, a};
	}
	
	/// <summary>
	/// HSBAをRGBAに置き換えます
	/// </summary>
	/// <returns>RGBAの値を含むFloat配列</returns>
	/// <param name="hue">Hue.</param>
	/// <param name="sat">Sat.</param>
	/// <param name="bri">Bri.</param>
	/// <param name="a">alpha</param>
	public static float[] HSBA2RGBA(float hue, float sat, float bri, float a = 1f) {
		float r = 0f;
		float g = 0f;
		float b = 0f;
		// Zero saturation yields a grey at the brightness level, whatever the hue.
		if (sat == 0) {
			float irr = bri;
			b = irr;
			g = irr;
			r = irr;
		} else {
			// hueの値には自然数を加算しても同じ色になるので小数部分を取り出します。
			if (hue < 0f || hue >= 1f) {
				// Only the fractional part matters, so -0.25 becomes 0.75.
				hue -= Mathf.Floor(hue);
			}
			// f selects one of six sectors, and i is the fraction within it.
			float f = hue * 6f;
			float i = f - Mathf.Floor(f);
			float p = bri * (1f - sat);
			float q = bri * (1f - sat * i);
			float t = bri * (1f - sat * (1f - i));
			// Example: hue 0.5 with saturation 1 and brightness 1 gives sector 3 with p = 0 and q
			// = 1, producing cyan (0, 1, 1).
			switch ((int)f) {
			case 0:
				r = bri;
				g = t;
				b = p;
				break;
				
			case 1:
				r = q;
				g = bri;
				b = p;
				break;
				
			case 2:
				r = p;
				g = bri;
				b = t;
				break;
				
			case 3:
				r = p;
				g = q;
				b = bri;
				break;
				
			case 4:
				r = t;
				g = p;
				b = bri;
				break;
				
			case 5:
				r = bri;
				g = p;
				b = q;
				break;
			}
		}
		return new float[]{r, g, b, a};
	}
	
	// テスト
	public static void test(int n) {
		for (int i=0; i<n; ++i) {
			Color rgba_ = new Color(Random.value, Random.value, Random.value, Random.value);
			HSBA hsba_ = new HSBA(rgba_);
			Color rgba_2 = hsba_.ToColor();
		}
		
		for (int i=0; i<10; ++i) {
			int di = (int)(Random.value * 100 - 50);
			int sdi = di % 10;
			int cdi = sdi - di;
		}
		
	}
}
