/*
 * Static helpers that parse table cell strings into vectors, booleans and colors.
 */
using UnityEngine;

public class DataUtil
{
	public static Vector3 GetVector3 (string strInVal, char splitChar)
	{
		// Returns zero unless there are exactly three parts; float.Parse throws on a non-numeric
		// part.
		string[] strList = strInVal.Split (splitChar);
		if (strList.Length != 3) {
			return Vector3.zero;
		}

		return new Vector3 (float.Parse (strList [0]), float.Parse (strList [1]), float.Parse (strList [2]));
	}

	public static bool GetBoolean(string strInVal) {
		// Any non-zero integer is true, e.g. "2"; text that isn't an integer throws.
		int iVal = int.Parse (strInVal);
		if (iVal != 0) {
			return true;
		}
		return false;
	}

	public static void GetColor(string strInVal, char splitChar, ref Color kColor) {
		string[] strList = strInVal.Split (splitChar);
		if (strList.Length != 3) {
			// Color's operators scale alpha too, so the fallback is grey at 210/255, about 0.82,
			// with the same alpha.
			kColor = Color.white * 210 / 255;
		} else {
			// Inputs are 0-255 per channel, e.g. "255 0 0" gives opaque red 1.
			kColor = new Color (float.Parse (strList [0]), float.Parse (strList [1]), float.Parse (strList [2]), 255);
			kColor /= 255;
		}
	}
}
