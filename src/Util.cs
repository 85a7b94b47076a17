using UnityEngine;
using System.Globalization;

public static class Util
{
	/// <summary>
	/// Reads a vector written by Vector3.ToString, "(1.0, 2.0, 3.0)", also when a comma was the
	/// decimal separator, "(1,0, 2,0, 3,0)", and the plain form "0,0,0".
	/// </summary>
	public static Vector3 GetVector3(string text)
	{
		text = text.Trim('(', ')', ' ');
		string[] values = text.Contains(", ") ? text.Split(new string[] { ", " }, System.StringSplitOptions.None) : text.Split(',');
		return new Vector3(ParseFloat(values[0]), ParseFloat(values[1]), ParseFloat(values[2]));
	}

	static float ParseFloat(string text)
	{
		return float.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Draws a gizmo arrow from position along direction, with a head of two lines of the given length.
	/// </summary>
	public static void DrawArrow(Vector3 position, Vector3 direction, float arrowHeadLength)
	{
		DrawArrow(position, direction, Gizmos.color, arrowHeadLength, 20.0f);
	}

	public static void DrawArrow(Vector3 position, Vector3 direction, Color color, float arrowHeadLength, float arrowHeadAngle)
	{
		Gizmos.color = color;
		Vector3 end = position + direction;
		Gizmos.DrawLine(position, end);
		Quaternion lookRotation = Quaternion.LookRotation(direction);
		Gizmos.DrawLine(end, end + lookRotation * Quaternion.Euler(0.0f, 180.0f + arrowHeadAngle, 0.0f) * Vector3.forward * arrowHeadLength);
		Gizmos.DrawLine(end, end + lookRotation * Quaternion.Euler(0.0f, 180.0f - arrowHeadAngle, 0.0f) * Vector3.forward * arrowHeadLength);
	}

	/// <summary>
	/// The suffix of the player camera object that suits the loaded level ("Camera" + suffix).
	/// All levels are of the one plain type, so it is empty.
	/// </summary>
	public static string GetCurrentLevelTypeName()
	{
		return string.Empty;
	}
}
