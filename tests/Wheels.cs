using System;
using System.IO;
using ASCOM.Utilities;

namespace ASCOM.RenlaBex.Tests
{
	/// <summary>
	/// Points the sfw.dll stand-in at a wheel file of the test's own, and sets the saved wheel id.
	/// </summary>
	static class Wheels
	{
		public static void Use(params string[] lines)
		{
			string path = Path.Combine(Path.GetTempPath(), "renlabex-wheels.txt");
			File.WriteAllLines(path, lines);
			Environment.SetEnvironmentVariable("SFW_WHEELS", path);
		}

		public static void SaveId(string id)
		{
			using (Profile profile = new Profile())
			{
				profile.DeviceType = "FilterWheel";
				profile.WriteValue("ASCOM.RenlaBex.StandaloneFilterWheel64", "camera id", id);
			}
		}

		public static string SavedId()
		{
			using (Profile profile = new Profile())
			{
				profile.DeviceType = "FilterWheel";
				return profile.GetValue("ASCOM.RenlaBex.StandaloneFilterWheel64", "camera id");
			}
		}
	}
}
