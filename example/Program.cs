/*
 * Main chooses a mode from its arguments. A sole "register" or "unregister" writes or removes the
 * driver's profile entry and exits, and a sole "setup" shows the setup dialog. Any other call
 * prints the driver's identity, connects, lists each filter, works through every argument in order
 * and then disconnects. An exception raised inside the try prints its message and returns 1.
 */
using System;
using ASCOM.DeviceInterface;
using ASCOM.RenlaBex;

namespace Example
{
	/// <summary>
	/// Does the ASCOM client program's part: register, setup, or connect and drive the wheel.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0] == "register")
			{
				StandaloneFilterWheel.RegisterASCOM(typeof(StandaloneFilterWheel));
				Console.WriteLine("Registered the driver with the ASCOM Profile");
				return 0;
			}
			if (args.Length == 1 && args[0] == "unregister")
			{
				StandaloneFilterWheel.UnregisterASCOM(typeof(StandaloneFilterWheel));
				Console.WriteLine("Unregistered the driver from the ASCOM Profile");
				return 0;
			}

			// The wheel is built outside the try, so an exception from the constructor is not
			// caught here.
			IFilterWheelV2 wheel = new StandaloneFilterWheel();
			try
			{
				if (args.Length == 1 && args[0] == "setup")
				{
					wheel.SetupDialog();
					return 0;
				}
				Console.WriteLine("Description: " + wheel.Description);
				Console.WriteLine("DriverInfo: " + wheel.DriverInfo);
				Console.WriteLine("DriverVersion: " + wheel.DriverVersion);
				Console.WriteLine("InterfaceVersion: " + wheel.InterfaceVersion);
				Console.WriteLine("SupportedActions: " + string.Join(", ", wheel.SupportedActions.ToArray()));

				// Names and FocusOffsets are read only after connecting. Before that they hold a
				// single "<no filters>" entry.
				wheel.Connected = true;
				for (int i = 0; i < wheel.Names.Length; i++)
					Console.WriteLine("Filter " + i + ": " + wheel.Names[i] + ", focus offset " + wheel.FocusOffsets[i]);
				// A numeric argument moves the wheel, and any other argument goes to Action. For
				// example, "2 Init Filters 0" moves to 2, re-initialises, then moves to 0. An
				// unknown action name throws, which ends the run with exit code 1.
				foreach (string arg in args)
				{
					short position;
					if (short.TryParse(arg, out position))
					{
						wheel.Position = position;
						Console.WriteLine("Position: " + wheel.Position);
					}
					else
						Console.WriteLine(arg + ": " + wheel.Action(arg, ""));
				}
				// When an exception jumps to the catch, this disconnect never runs.
				wheel.Connected = false;
				return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
