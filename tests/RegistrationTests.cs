/*
 * Registering must write the driver's description as the default value of its profile key, and
 * unregistering must delete that key.
 */
using Microsoft.Win32;
using Xunit;

namespace ASCOM.RenlaBex.Tests
{
	public class RegistrationTests
	{
		/// <summary>
		/// The path is the profile's FilterWheel driver key under the current user, named by the
		/// driver's id.
		/// </summary>
		const string Key = @"Software\ASCOM\FilterWheel Drivers\ASCOM.RenlaBex.StandaloneFilterWheel64";

		[Fact]
		public void RegisterListsTheDriverAndUnregisterRemovesIt()
		{
			StandaloneFilterWheel.RegisterASCOM(typeof(StandaloneFilterWheel));
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
				Assert.Equal("Northwind USB Standalone Filter Wheel (64 bit)", key.GetValue(""));

			StandaloneFilterWheel.UnregisterASCOM(typeof(StandaloneFilterWheel));
			Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
		}
	}
}
