using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class INIParserBUS : INIParser
{
	#region public functions
	/// <summary>
	/// Special data reader that will search for a given Vector3 in the ini. If anything goes wrong, return default value.
	/// </summary>
	/// <param name="SectionName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="Key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="DefaultValue">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <returns>
	/// A <see cref="Vector3"/>
	/// </returns>
	public Vector3 ReadValue(string SectionName, string Key, Vector3 DefaultValue)
	{
		// A value with fewer than three numbers falls into the catch and returns DefaultValue;
		// numbers past the third are ignored. "1, 2.5,3" gives (1, 2.5, 3).
		string strValue = this.ReadValue(SectionName, Key, string.Empty);

		//filter short key value out if it has whitespaces to avoid confusion in the pattern
		string noWhitespaces = Regex.Replace(strValue, @"\s+", "");

		//split the string by "," so that every number parsed has a new index
		string[] numbers = noWhitespaces.Split(',');

		Vector3 rslt;
		try
		{
			rslt = new Vector3(float.Parse(numbers[0], CultureInfo.InvariantCulture), float.Parse(numbers[1], CultureInfo.InvariantCulture), float.Parse(numbers[2], CultureInfo.InvariantCulture));
		}

		catch
		{
			return DefaultValue;
		}

		return rslt;
	}

	/// <summary>
	/// Special data reader that will search for a given quaternion in the form of 
	/// euler angles in the ini. If anything goes wrong, return default value.
	/// </summary>
	/// <param name="SectionName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="Key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="DefaultValue">
	/// A <see cref="Quaternion"/>
	/// </param>
	/// <returns>
	/// A <see cref="Quaternion"/>
	/// </returns>
	public Quaternion ReadValue(string SectionName, string Key, Quaternion DefaultValue)
	{
		Quaternion rslt = Vector.IdentityQuat;

		try
		{
			// The vector reader never throws and returns the given default on bad input, so a NaN
			// default marks a missing or malformed entry, which maps to DefaultValue.
			Vector3 euler = ReadValue(SectionName, Key, new Vector3(float.NaN, float.NaN, float.NaN));
			if (float.IsNaN(euler.x))
				return DefaultValue;
			rslt = Quaternion.Euler(euler);
		}

		catch
		{
			return DefaultValue;
		}

		return rslt;
	}

	/// <summary>
	/// Special data reader that will search for a given quad color in the ini. color = new Color(R.F, G.F, B.F, A.F). If anything goes wrong, return default value.
	/// </summary>
	/// <param name="SectionName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="Key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="DefaultValue">
	/// A <see cref="Color"/>
	/// </param>
	/// <returns>
	/// A <see cref="Color"/>
	/// </returns>
	public Color ReadValue(string SectionName, string Key, Color DefaultValue)
	{
		// With no value, the empty string fails to parse and the caller's default is returned.
		string strValue = this.ReadValue(SectionName, Key, "");

		//filter short key value out if it has whitespaces to avoid confusion in the pattern
		string noWhitespaces = Regex.Replace(strValue, @"\s+", "");

		//split the string by "," so that every number parsed has a new index
		string[] numbers = noWhitespaces.Split(',');

		Color rslt;
		try
		{
			// Alpha is read only when there are exactly four numbers; three or five give alpha 1.
			// "0.5,0,0" gives (0.5, 0, 0, 1).
			rslt = new Color
			(
				float.Parse(numbers[0], CultureInfo.InvariantCulture),
				float.Parse(numbers[1], CultureInfo.InvariantCulture),
				float.Parse(numbers[2], CultureInfo.InvariantCulture),
				((numbers.Length == 4) ? float.Parse(numbers[3], CultureInfo.InvariantCulture) : 1.0f)
			);
		}
		catch
		{
			return DefaultValue;
		}

		return rslt;
	}

	/// <summary>
	/// Special data reader that will search for a given array of strings in sthe ini. If anything goes wrong, return default value.
	/// </summary>
	/// <param name="SectionName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="Key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="DefaultValue">
	/// A <see cref="System.String[]"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.String[]"/>
	/// </returns>
	public string[] ReadValue(string SectionName, string Key, string[] DefaultValue)
	{
		// Spaces are also removed inside items, so "a b, c" gives ["ab", "c"]. Empty middle items
		// stay: "a,,b" gives ["a", "", "b"].
		string strValue = this.ReadValue(SectionName, Key, string.Empty);

		//filter short key value out if it has whitespaces to avoid confusion in the pattern
		string noWhitespaces = Regex.Replace(strValue, @"\s+", "");

		//split the string by "," so that every number parsed has a new index
		string[] rslt = noWhitespaces.Split(',');

		// An empty or missing value always splits into one empty item, which maps to DefaultValue.
		if (rslt.Length == 0 || rslt[0] == string.Empty)
			return DefaultValue;

		return rslt;
	}

	/// <summary>
	/// Reads the ini value but considers CultureInfo.InvariantCulture as float separator. Fixes problems in non-US regions.
	/// </summary>
	/// <param name="SectionName"></param>
	/// <param name="Key"></param>
	/// <param name="DefaultValue"></param>
	/// <returns></returns>
	public float ReadValue(string SectionName, string Key, float DefaultValue)
	{
		// The default is written with the invariant culture so it parses back the same way. With
		// NumberStyles.Any a comma counts as a group separator, so "1,5" reads as 15.
		string strValue = this.ReadValue(SectionName, Key, DefaultValue.ToString(CultureInfo.InvariantCulture));
		float result;

		if (float.TryParse(strValue, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			return result;

		return DefaultValue;
	}
	#endregion
}
