using System;

/// <summary>
/// Description of the machine for feedback reports.
/// </summary>
public static class SystemSpecs
{
	public static string getInfo()
	{
		return string.Format("OS: {0}, CPU cores: {1}, 64-bit: {2}, CLR: {3}", Environment.OSVersion, Environment.ProcessorCount, Environment.Is64BitProcess, Environment.Version);
	}
}
