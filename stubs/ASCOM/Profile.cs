// Stand-in for the ASCOM Platform: the Profile keeps each driver's registration and values in the
// current user's registry, under Software\ASCOM\<DeviceType> Drivers\<driverId>.
using System;
using Microsoft.Win32;

namespace ASCOM.Utilities
{
	public class Profile : IDisposable
	{
		public string DeviceType;

		string DriverKeyPath(string driverId)
		{
			return @"Software\ASCOM\" + DeviceType + @" Drivers\" + driverId;
		}

		RegistryKey DriverKey(string driverId)
		{
			return Registry.CurrentUser.CreateSubKey(DriverKeyPath(driverId));
		}

		/// <summary>
		/// A value never written reads as "".
		/// </summary>
		public string GetValue(string driverId, string name)
		{
			using (RegistryKey key = DriverKey(driverId))
				return (string)key.GetValue(name, "");
		}

		public void WriteValue(string driverId, string name, string value)
		{
			using (RegistryKey key = DriverKey(driverId))
				key.SetValue(name, value);
		}

		/// <summary>
		/// The description is the key's default value, which the Chooser lists.
		/// </summary>
		public void Register(string driverId, string description)
		{
			WriteValue(driverId, "", description);
		}

		public void Unregister(string driverId)
		{
			Registry.CurrentUser.DeleteSubKeyTree(DriverKeyPath(driverId), false);
		}

		public void Dispose()
		{
		}
	}
}
