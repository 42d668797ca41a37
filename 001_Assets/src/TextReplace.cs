using UnityEngine;

public static class TextStyles
{
	public const string COL_WHITE = "<color=#FFFFFF>";
	public const string COL_LGRAY = "<color=#9EA7BF>";
	public const string COLX = "</color>";
	public const string SIZ_125 = "<size=125%>";
	public const string SIZ_28 = "<size=28>";
	public const string SIZ_32 = "<size=32>";
	public const string SIZX = "</size>";
	public const string IT = "<i>";
	public const string ITX = "</i>";
	public const string H1 = "<color=#FFFFFF><size=32>";
	public const string H1X = "</size></color>";
	public const string BO = "<color=#FFFFFF>";
	public const string BOX = "</color>";
	public const string BI = "<color=#FFFFFF><i>";
	public const string BIX = "</i></color>";

	/// <summary>
	/// Rewrites each bracket tag as rich-text markup through successive ordinal Replace calls. A
	/// null value throws. Opening and closing tags are replaced independently, so an unmatched tag
	/// yields unmatched markup.
	/// </summary>
	public static string Format(string value)
	{
		string temp = value.Replace("[b]", BO);
		temp = temp.Replace("[/b]", BOX);

		temp = temp.Replace("[gray]", COL_LGRAY);
		temp = temp.Replace("[/gray]", COLX);

		// For example, "[h1]Title[/h1]" becomes "<color=#FFFFFF><size=32>Title</size></color>",
		// with the closers in reverse order so the nesting stays well formed.
		temp = temp.Replace("[h1]", H1);
		temp = temp.Replace("[/h1]", H1X);

		temp = temp.Replace("[i]", IT);
		temp = temp.Replace("[/i]", ITX);

		// The earlier "[b]" and "[i]" passes leave "[bi]" untouched, since neither string occurs
		// inside it.
		temp = temp.Replace("[bi]", BI);
		temp = temp.Replace("[/bi]", BIX);

		temp = temp.Replace("[large]", SIZ_125);
		temp = temp.Replace("[/large]", SIZX);

		return temp;
	}
}
