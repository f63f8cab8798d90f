/*
 * The tests pin the driver's behaviour against wheel files written by Wheels.Use. They cover which
 * wheel a connect picks, refusal of a wheel already held, position limits, identity strings,
 * actions, and the reference-counted claims that CameraHandler keeps per camera id.
 */
using System.Reflection;
using ASCOM.DeviceInterface;
using Xunit;

namespace ASCOM.RenlaBex.Tests
{
	public class DriverTests
	{
		/// <summary>
		/// Each line is id;name;filters, with every filter given as name=focus offset.
		/// </summary>
		const string Wheel5 = "1201;Wheel 5;L=0,R=12,G=8,B=-15,Ha=40";
		const string Wheel3 = "1305;Wheel 3;Clear=0,U=-30,Dark=7";

		/// <summary>
		/// A saved id of "0" makes connect take the first wheel in the file. SaveSettings then
		/// stores that wheel's id, 1201. After the file is reordered, the next driver still finds
		/// Wheel 5 with its 5 filters, not the first wheel, Wheel 3, with 3 filters.
		/// </summary>
		[Fact]
		public void ConnectReadsTheFirstWheelAndASavedIdStaysWithItsWheel()
		{
			Wheels.Use(Wheel5, Wheel3);
			Wheels.SaveId("0");
			StandaloneFilterWheel driver = new StandaloneFilterWheel();
			Assert.Equal(new[] { "<no filters>" }, driver.Names);
			Assert.Equal(new[] { 0 }, driver.FocusOffsets);

			driver.Connected = true;
			Assert.Equal(new[] { "L", "R", "G", "B", "Ha" }, driver.Names);
			Assert.Equal(new[] { 0, 12, 8, -15, 40 }, driver.FocusOffsets);
			driver.SaveSettings();
			driver.Connected = false;

			Wheels.Use(Wheel3, Wheel5);
			IFilterWheelV2 next = new StandaloneFilterWheel();
			next.Connected = true;
			Assert.Equal(5, next.Names.Length);
			next.Connected = false;
		}

		[Fact]
		public void ConnectWithoutAWheelFails()
		{
			Wheels.Use("# no wheels");
			Wheels.SaveId("0");
			IFilterWheelV2 driver = new StandaloneFilterWheel();
			// A failed connect throws "Filter Wheel not ready." and leaves Connected false.
			DriverException e = Assert.Throws<DriverException>(() => driver.Connected = true);
			Assert.Equal("Filter Wheel not ready.", e.Message);
			Assert.False(driver.Connected);
		}

		[Fact]
		public void ASecondDriverOnAHeldWheelIsRefusedUntilTheFirstDisconnects()
		{
			Wheels.Use(Wheel5);
			Wheels.SaveId("1201");
			IFilterWheelV2 first = new StandaloneFilterWheel();
			IFilterWheelV2 second = new StandaloneFilterWheel();
			first.Connected = true;
			Assert.Throws<DriverException>(() => second.Connected = true);

			// Setup saves 1305 while first is still connected to 1201.
			Assert.True(Dialogs.Drive(first.SetupDialog,
				("WheelSetupDialogForm", setup => { Dialogs.Type(setup, "1305"); Dialogs.Click(setup, "cmdOK"); })));
			first.Connected = false;
			// A zero handle shows that disconnect let go of the wheel first actually held, not the
			// newly saved id.
			Assert.Equal(0UL, CameraHandler.GetCameraHandle(1201));
			second.Connected = true;
			Assert.True(second.Connected);
			second.Connected = false;
		}

		[Fact]
		public void PositionMovesOnlyWithinTheFiltersOfAConnectedWheel()
		{
			Wheels.Use(Wheel3);
			Wheels.SaveId("1305");
			IFilterWheelV2 driver = new StandaloneFilterWheel();
			// Setting the position before connecting must throw.
			Assert.ThrowsAny<System.Exception>(() => driver.Position = 1);

			driver.Connected = true;
			driver.Position = 2;
			short recorded;
			Assert.True(CameraHandler.GetFilterWheel(1305, out recorded));
			Assert.Equal(2, recorded);
			// Wheel 3 has filters 0 to 2, so 3 and -1 are out of range. Neither call may throw,
			// and neither changes the position from 2.
			driver.Position = 3;
			driver.Position = -1;
			Assert.Equal(2, driver.Position);
			driver.Connected = false;
		}

		[Fact]
		public void IdentityIsTheDriversOwn()
		{
			IFilterWheelV2 driver = new StandaloneFilterWheel();
			Assert.Equal("Northwind USB Standalone Filter Wheel (64 bit)", driver.Description);
			Assert.Equal(driver.Description + " driver", driver.Name);
			Assert.StartsWith(driver.Description + "\n", driver.DriverInfo);
			System.Version version = typeof(StandaloneFilterWheel).Assembly.GetName().Version;
			Assert.Equal(version.Major + "." + version.Minor, driver.DriverVersion);
			Assert.Equal(2, driver.InterfaceVersion);
		}

		[Fact]
		public void OnlyInitFiltersIsAnAction()
		{
			Wheels.Use(Wheel5);
			Wheels.SaveId("1201");
			IFilterWheelV2 driver = new StandaloneFilterWheel();
			driver.Connected = true;
			Assert.Equal(new object[] { "Init Filters" }, driver.SupportedActions.ToArray());
			// Action names match without regard to case.
			Assert.Equal("ok", driver.Action("init FILTERS", ""));
			Assert.Throws<ActionNotImplementedException>(() => driver.Action("Home", ""));
			Assert.Throws<MethodNotImplementedException>(() => driver.CommandBlind("x", false));
			Assert.Throws<MethodNotImplementedException>(() => driver.CommandBool("x", false));
			Assert.Throws<MethodNotImplementedException>(() => driver.CommandString("x", false));
			driver.Connected = false;
		}

		/// <summary>
		/// Two claims with different flag pairs share one handle, while a repeat of a pair already
		/// held is refused. The recorded filter position lives until the last claim is dropped. An
		/// id missing from the wheel file gets no handle until a later call finds it in the
		/// rewritten file.
		/// </summary>
		[Fact]
		public void CameraAndFilterClaimsShareOneHandleUntilTheLastGoes()
		{
			Wheels.Use(Wheel5);
			Assert.True(CameraHandler.ConnectCamera(1201, true, false));
			ulong handle = CameraHandler.GetCameraHandle(1201);
			Assert.True(CameraHandler.ConnectCamera(1201, false, true));
			Assert.Equal(handle, CameraHandler.GetCameraHandle(1201));
			Assert.False(CameraHandler.ConnectCamera(1201, true, false));
			CameraHandler.SetFilterWheel(1201, 4);

			CameraHandler.DisconnectCamera(1201, true, false);
			short filter;
			Assert.True(CameraHandler.GetFilterWheel(1201, out filter));
			Assert.Equal(4, filter);
			CameraHandler.DisconnectCamera(1201, false, true);
			Assert.False(CameraHandler.GetFilterWheel(1201, out filter));

			Assert.False(CameraHandler.ConnectCamera(1410, true, false));
			Assert.Equal(0UL, CameraHandler.GetCameraHandle(1410));
			Wheels.Use(Wheel5, "1410;Wheel 1;L=0");
			Assert.True(CameraHandler.ConnectCamera(1410, true, false));
			CameraHandler.DisconnectCamera(1410, true, false);
		}
	}
}
