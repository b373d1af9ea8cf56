using UnityEngine;

public class ColorUtil
{
	public static Color ColorFromHSV(float h, float s, float v, float a = 1f)
	{
		if (s == 0f)
		{
			return new Color(v, v, v, a);
		}
		float num = h / 60f;
		int num2 = (int)num;
		float num3 = num - (float)num2;
		float num4 = v * (1f - s);
		float num5 = v * (1f - s * num3);
		float num6 = v * (1f - s * (1f - num3));
		Color result = new Color(0f, 0f, 0f, a);
		switch (num2)
		{
		case 0:
			result.r = v;
			result.g = num6;
			result.b = num4;
			break;
		case 1:
			result.r = num5;
			result.g = v;
			result.b = num4;
			break;
		case 2:
			result.r = num4;
			result.g = v;
			result.b = num6;
			break;
		case 3:
			result.r = num4;
			result.g = num5;
			result.b = v;
			break;
		case 4:
			result.r = num6;
			result.g = num4;
			result.b = v;
			break;
		default:
			result.r = v;
			result.g = num4;
			result.b = num5;
			break;
		}
		return result;
	}

	public static void ColorToHSV(Color color, out float h, out float s, out float v)
	{
		float num = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
		float num2 = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
		float num3 = num2 - num;
		v = num2;
		if (!Mathf.Approximately(num2, 0f))
		{
			s = num3 / num2;
		}
		else
		{
			s = 0f;
			h = -1f;
			return;
		}
		if (Mathf.Approximately(num, num2))
		{
			v = num2;
			s = 0f;
			h = -1f;
		}
		else
		{
			if (color.r == num2)
			{
				h = (color.g - color.b) / num3;
			}
			else if (color.g == num2)
			{
				h = 2f + (color.b - color.r) / num3;
			}
			else
			{
				h = 4f + (color.r - color.g) / num3;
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
		float num;
		float num2;
		float num3;
		Color.RGBToHSV(color, out num, out num2, out num3);
		num3 += correctionFactor;
		return Color.HSVToRGB(num, num2, num3);
	}
}
