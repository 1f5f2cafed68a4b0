/*
 * A marker for fields only; either constructor may be used, with or without a device number.
 */
using System;

// ページイベントID の定数に付ける印 (対象端末)。読む側は無い
[AttributeUsage(AttributeTargets.Field)]
public class UIEventAttribute : Attribute
{
	public UIEventAttribute() {
	}

	public UIEventAttribute(int device) {
	}
}
