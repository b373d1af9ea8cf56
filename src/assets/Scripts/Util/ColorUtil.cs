/*
 * Converts colors between RGB and HSV with hue in degrees, and shifts a color's brightness using
 * Unity's own HSV conversion, whose hue runs from 0 to 1.
 */
using UnityEngine;

public class ColorUtil
{
	public static Color ColorFromHSV(float h, float s, float v, float a = 1f)
	{
		if (s == 0f)
		{
			return new Color(v, v, v, a);
		}
		// Hue is split into 60-degree sectors: h = 90, s = 1, v = 1 gives sector 1.5, index 1,
		// fraction 0.5, falling = 0.5, so the result is (0.5, 1, 0).
		float sector = h / 60f;
		int sectorIndex = (int)sector;
		float fraction = sector - (float)sectorIndex;
		float low = v * (1f - s);
		float falling = v * (1f - s * fraction);
		float rising = v * (1f - s * (1f - fraction));
		Color result = new Color(0f, 0f, 0f, a);
		switch (sectorIndex)
		{
		case 0:
			result.r = v;
			result.g = rising;
			result.b = low;
			break;
		case 1:
			result.r = falling;
			result.g = v;
			result.b = low;
			break;
		case 2:
			result.r = low;
			result.g = v;
			result.b = rising;
			break;
		case 3:
			result.r = low;
			result.g = falling;
			result.b = v;
			break;
		case 4:
			result.r = rising;
			result.g = low;
			result.b = v;
			break;
		default:
			result.r = v;
			result.g = low;
			result.b = falling;
			break;
		}
		return result;
	}

	public static void ColorToHSV(Color color, out float h, out float s, out float v)
	{
		float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
		float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
		float delta = max - min;
		v = max;
		if (!Mathf.Approximately(max, 0f))
		{
			s = delta / max;
		}
		else
		{
			s = 0f;
			// Black and gray have no hue, so h is reported as -1.
			h = -1f;
			return;
		}
		if (Mathf.Approximately(min, max))
		{
			v = max;
			s = 0f;
			h = -1f;
		}
		else
		{
			if (color.r == max)
			{
				h = (color.g - color.b) / delta;
			}
			else if (color.g == max)
			{
				h = 2f + (color.b - color.r) / delta;
			}
			else
			{
				// Each branch gives the hue in sixths from the largest channel: pure blue gives 4
				// + 0, and 4 × 60 = 240 degrees.
				h = 4f + (color.r - color.g) / delta;
			}
			h *= 60f;
			if (h < 0f)
			{
				h += 360f;
			}
		}
	}

	public static Color ChangeColorBrightness(Color color, float correctionFactor)
	{
		float hue;
		float saturation;
		float value;
		Color.RGBToHSV(color, out hue, out saturation, out value);
		// The correction is added to the HSV value directly, so it shifts brightness by an
		// absolute amount and is not a factor.
		value += correctionFactor;
		return Color.HSVToRGB(hue, saturation, value);
	}
}
