using System;

namespace LanguageExtensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Unescape special characters in a string.
		/// </summary>
		/// <param name="s">The string to be unescaped.</param>
		public static string UnescapeXML(this string s)
		{
			// Null and empty input come back unchanged.
			if (string.IsNullOrEmpty(s)) { return s; }
			string returnString = s;
			returnString = returnString.Replace("&apos;", "'");
			returnString = returnString.Replace("&quot;", "\"");
			returnString = returnString.Replace("&gt;", ">");
			returnString = returnString.Replace("&lt;", "<");
			// &amp; must be replaced last: "&amp;lt;" then becomes "&lt;", not "<". Moving it
			// first would unescape twice.
			returnString = returnString.Replace("&amp;", "&");
			return returnString;
		}
	}
}
