// 版本号: major.minor.patch
public class VersionNum
{
	public int major, minor, patch;

	/// <summary>
	/// Null leaves 0.0.0; parts after the third are ignored, and a part that is not an integer
	/// makes int.Parse throw.
	/// </summary>
	public VersionNum (string s)
	{
		if (s == null) {
			return;
		}
		string[] parts = s.Split ('.');
		major = int.Parse (parts [0]);
		minor = parts.Length > 1 ? int.Parse (parts [1]) : 0;
		patch = parts.Length > 2 ? int.Parse (parts [2]) : 0;
	}

	public bool IsMajorMinorLess (VersionNum v)
	{
		// Patch is not compared: 1.2.9 is not less than 1.2.0, while 1.1.5 is.
		return major < v.major || (major == v.major && minor < v.minor);
	}

	public override string ToString ()
	{
		return major + "." + minor + "." + patch;
	}
}

public static class VersionConfigUtils
{
	// 不足三段的版本号补 ".0"
	public static string ConvertPlatformVersion (string s)
	{
		// 1.0 becomes 1.0.0; a version with three or more parts comes back unchanged.
		for (int n = s.Split ('.').Length; n < 3; n++) {
			s += ".0";
		}
		return s;
	}
}
