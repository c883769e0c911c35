using UnityEngine;
using System.Collections.Generic;

//To lower memory usage, this class can be customized to not needlessly store extra information.
[System.Serializable]
public class BMGlyph
{
	public int index;					// Index of this glyph in the bitmap font

	public int x;						// Left edge of the character
	public int y;						// Top edge of the character
	
	public int width;					// Width of the glyph
	public int height;					// Height of the glyph

	public int offsetX;					// Left offset when drawing the glyph
	public int offsetY;					// Top offset when drawing the glyph

	public int advance;					// How far to advance the rendering position when drawing the next glyph

	public int channel;					// 0 = blue, 1 = green, 2 = red, 15 = all

	public List<int> kerning;			// Optional kerning information per character

	/// <summary>
	/// Kerning is stored as flat pairs (previous char, amount). No list or a previousChar of 0
	/// gives 0.
	/// </summary>
	public int GetKerning (int previousChar)
	{
		if (kerning != null && previousChar != 0)
		{
			for (int i = 0, imax = kerning.Count; i < imax; i += 2)
				if (kerning[i] == previousChar) return kerning[i + 1];
		}
		return 0;
	}

	/// <summary>
	/// An existing pair has its amount replaced, so each previous char appears at most once.
	/// </summary>
	public void SetKerning(int previousChar, int amount)
	{
		if (kerning == null) kerning = new List<int>();

		for (int i = 0; i < kerning.Count; i += 2)
		{
			if (kerning[i] == previousChar)
			{
				kerning[i + 1] = amount;
				return;
			}
		}
		kerning.Add(previousChar);
		kerning.Add(amount);
	}

	/// <summary>
	/// Clips the glyph rect to the given bounds and shifts the offsets so the visible part keeps
	/// its place. E.g. x=2, width=10, xMin=5 gives x=5, width=7, offsetX+3.
	/// </summary>
	public void Trim (int xMin, int yMin, int xMax, int yMax)
	{
		// Right and bottom edges are taken before the left and top clip changes x, y, width and
		// height.
		int x1 = x + width;
		int y1 = y + height;

		if (x < xMin)
		{
			int offset = xMin - x;
			x += offset;
			width -= offset;
			offsetX += offset;
		}

		if (y < yMin)
		{
			int offset = yMin - y;
			y += offset;
			height -= offset;
			offsetY += offset;
		}

		if (x1 > xMax) width -= x1 - xMax;
		if (y1 > yMax) height -= y1 - yMax;
	}
}
