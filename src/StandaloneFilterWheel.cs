using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using ASCOM.Utilities;
using ASCOM.DeviceInterface;
using System.Globalization;
using System.Collections;
using System.Windows.Forms;
using ArrayList = System.Collections.ArrayList;

namespace ASCOM.RenlaBex
{
	//
	// Your driver's DeviceID is ASCOM.RenlaBex.StandaloneFilterWheel64
	//
	// The Guid attribute sets the CLSID for ASCOM.RenlaBex.StandaloneFilterWheel64
	// The ClassInterface/None attribute prevents an empty interface called
	// _FilterWheel from being created and used as the [default] interface
	//

	/// <summary>
	/// ASCOM FilterWheel Driver for RenlaBex.
	/// </summary>
	[Guid("4F025F29-6245-4E3D-A932-074AFE7814F3")]
	[ClassInterface(ClassInterfaceType.None)]
	[ServedClassName("RenlaBex StandaloneFilterWheel64")]
	[ProgId("ASCOM.RenlaBex.StandaloneFilterWheel64")]
	[ComVisible(true)]
	public class StandaloneFilterWheel : IFilterWheelV2
	{
		// Driver ID and descriptive string that shows in the Chooser
		private static string s_csWheelDriverID = "ASCOM.RenlaBex.StandaloneFilterWheel64";
		private static string s_csWheelDriverDescription = "Northwind USB Standalone Filter Wheel (64 bit)";

		/// <summary>
		/// 0 means no wheel chosen, so ConnectToCamera takes the first enumerated id instead.
		/// </summary>
		private uint CameraId = 0;
		/// <summary>
		/// The id whose claim is held while connected. Setup may change CameraId meanwhile; the new
		/// id is used from the next connect.
		/// </summary>
		private uint ConnectedCameraId = 0;
		private bool CameraConnected = false;

		private short FilterPosition = 0;
		/// <summary>
		/// These stay null until a connect reads a nonzero filter count. Until then FocusOffsets
		/// and Names return placeholders.
		/// </summary>
		private int[] FilterOffsets = null;
		private string[] FilterNames = null;

		private const string csCameraId = "camera id";

		private uint FilterCount = 0;

		private const string actionInitFilters = "Init Filters";

		/// <summary>
		/// On connect this is replaced by the lock of the shared CameraElem, so every driver on the
		/// same wheel in this process serialises its native calls. Disconnect swaps in a fresh
		/// object.
		/// </summary>
		public object CameraDriverLock = new object();

		/// <summary>
		/// All ones marks that no handle is held.
		/// </summary>
		private ulong CameraHandle = 0xFFFFFFFFFFFFFFFF;
		private string LastErrorString = "";


		/// <summary>
		/// Initializes a new instance of the <see cref="StandaloneFilterWheel"/> class.
		/// Must be public for COM registration.
		/// </summary>
		public StandaloneFilterWheel()
        {
            using (ASCOM.Utilities.Profile Prof = new Profile())
            {
                Prof.DeviceType = "FilterWheel";
                try
                {
                    // A missing or unparsable profile value falls back to 0, which means the first
                    // wheel found is used at connect.
                    CameraId = uint.Parse(Prof.GetValue(s_csWheelDriverID, csCameraId));
                }
                catch
                {
                    CameraId = 0;
                }
            }
		}

		public void SaveSettings()
		{
            using (Profile Prof = new Profile())
            {
                Prof.DeviceType = "FilterWheel";
                // WriteValue will always be of type string.
                Prof.WriteValue(s_csWheelDriverID, csCameraId, CameraId.ToString());
            }
		}


		//
		// PUBLIC COM INTERFACE IFilterWheelV2 IMPLEMENTATION
		//

		#region IFilterWheel Members

		/// <summary>
		/// Registers or unregisters the driver with ASCOM.
		/// </summary>
		/// <param name="bRegister">if set to <c>true</c> [b register].</param>
		public static void RegUnregASCOM(bool bRegister)
		{
            using (Profile P = new Profile())
            {
                P.DeviceType = "FilterWheel";
                //  Name of driver is registered with the profile manager.
                //  It will be listed in the Chooser.
                if (bRegister)
                    P.Register(s_csWheelDriverID, s_csWheelDriverDescription);
                else
                    P.Unregister(s_csWheelDriverID);
            }
		}

		/// <summary>
		/// COM registration also adds the driver to the ASCOM profile so that it is listed in the
		/// Chooser.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterASCOM(Type t)
		{
			RegUnregASCOM(true);
		}

		[ComUnregisterFunction]
		public static void UnregisterASCOM(Type t)
		{
			RegUnregASCOM(false);
		}

		/// <summary>
		/// Gets or sets value indicating whether this object is connected to the hardware.
		/// </summary>
		public bool Connected
		{
			get { return CameraConnected; }
			set { SetCameraConnect(value); }
		}

		public void SetCameraConnect(bool value)
		{
            // Connecting while connected, or disconnecting while disconnected, does nothing.
            if (!CameraConnected & value)
            {
                if (!ConnectToCamera())
                {
                    LastErrorString = "Filter Wheel not ready.";
                    throw new ASCOM.DriverException("Filter Wheel not ready.");
                }
            }
            else if (CameraConnected && !value)
			{
				if (CameraHandle != 0xFFFFFFFFFFFFFFFF)
				{
					// This drops only the filter claim. The handler releases the native handle
					// once neither claim remains on the id.
					CameraHandler.DisconnectCamera(ConnectedCameraId, false, true);
					CameraHandle = 0xFFFFFFFFFFFFFFFF;
				}
				CameraConnected = false;
				OnCameraDisconnected();
			}
		}

		private bool ConnectToCamera()
		{
			// Any handle still held is released first, so the connect starts from an unclaimed
			// entry.
			if (CameraHandle != 0xFFFFFFFFFFFFFFFF)
			{
				CameraHandler.DisconnectCamera(ConnectedCameraId, false, true);
				CameraHandle = 0xFFFFFFFFFFFFFFFF;
			}
			// If no wheel is enumerated the id stays 0. A found id is kept and is later saved by
			// the setup dialog.
			if (CameraId == 0)
				CameraId = CameraHandler.GetFirstCamera();
			// This fails when this process already holds the filter claim for the id, or when the
			// system-wide event for the id already exists.
			if (CameraHandler.ConnectCamera(CameraId, false, true))
				CameraHandle = CameraHandler.GetCameraHandle(CameraId);
			if (CameraHandle != 0xFFFFFFFFFFFFFFFF)
				OnCameraConnected();
			CameraConnected = CameraHandle != 0xFFFFFFFFFFFFFFFF;
			return CameraConnected;
		}

		private void OnCameraConnected()
		{
			int i;
			int Offset;

			// The entry exists here because ConnectCamera succeeded for this id.
			CameraElem Entry = CameraHandler.FindId(CameraId, out i);

			ConnectedCameraId = CameraId;
			CameraDriverLock = Entry.CameraDriverLock;

			uint lValue = 0;

			// The filters are read under the shared lock, as every native call on the wheel is made.
			lock (Entry.CameraDriverLock)
			{
				// If the count cannot be read it stays 0, and then Position rejects every value.
				FilterCount = 0;
				if (Driver.filtersGetInteger(CameraHandle, Driver.giFilters, out lValue) != 0)
					FilterCount = lValue;

				if (FilterCount > 0)
				{
					FilterOffsets = new int[FilterCount];
					FilterNames = new string[FilterCount];
					// One buffer is reused for every name. Passing 255 keeps the writes within its 256
					// capacity.
					StringBuilder FilterName = new StringBuilder(256);
					uint Color;
					for (uint Ind = 0; Ind < FilterCount; Ind++)
					{
						// A filter whose entry cannot be read keeps a null name and a zero offset in
						// freshly allocated arrays.
						if (Driver.filtersEnumerateFilters(CameraHandle, Ind, 255, FilterName, out Color, out Offset) != 0)
						{
							FilterNames[Ind] = FilterName.ToString();
							FilterOffsets[Ind] = Offset;
						}
					}
				}
			}
		}

		private void OnCameraDisconnected()
		{
			 // A fresh lock stops this instance from sharing the handler's entry lock once
			 // disconnected.
			 CameraDriverLock = new object();
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public short Position
		{
			get
			{
				// This returns the last requested position; it is never read back from the wheel.
				return FilterPosition;
			}
			set
			{
				if (!CameraConnected)
					throw new System.Exception("Camera not connect.");
				// Values outside 0..FilterCount-1 leave the position unchanged. With 5 filters, 0
				// to 4 are accepted.
				if (value >= 0 & value < FilterCount)
				{
					FilterPosition = value;
                    // The position is recorded in the shared entry before the wheel is moved.
                    CameraHandler.SetFilterWheel(ConnectedCameraId, FilterPosition);
					if (CameraConnected)
					{
						// The native move is made under the shared lock so that calls from drivers
						// on the same wheel do not interleave. A disconnect meanwhile replaces the
						// field, so the lock entered is the one exited.
						object Lock = CameraDriverLock;
						Monitor.Enter(Lock);
						try
						{
							Driver.filtersSetFilter(CameraHandle, (uint)FilterPosition);
						}
						finally
						{
							Monitor.Exit(Lock);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the focus offsets.
		/// </summary>
		public int[] FocusOffsets
		{
			get 
			{
                // Before any filters are read, this returns a one-element array instead of null.
                if (FilterOffsets == null)
                    return new int[] { 0 };
                return FilterOffsets;
			}
		}

		/// <summary>
		/// Gets the names.
		/// </summary>
		public string[] Names
		{
			get
			{
                if (FilterNames == null)
                    return new string[] { "<no filters>" };
                return FilterNames;
            }
		}

		#endregion

		#region IDriver Members

		/// <summary>
		/// Launches a configuration dialog box for the driver.  The call will not return
		/// until the user clicks OK or cancel manually.
		/// </summary>
		public void SetupDialog()
		{
            DoSetupDialog();
        }

		public void DoSetupDialog()
		{
			WheelSetupDialogForm ConfigForm = new WheelSetupDialogForm();
			ConfigForm.Text = s_csWheelDriverDescription + " Setup";
			if (CameraId != 0)
				ConfigForm.textBoxCameraID.Text = CameraId.ToString();
			else
				ConfigForm.textBoxCameraID.Text = "";
			ConfigForm.ShowDialog();
			// An empty or unparsable id keeps the previous one. Settings are saved however the
			// dialog closed.
			uint LastId = CameraId;
			try
			{
				if (ConfigForm.CameraIdText != "")
					CameraId = uint.Parse(ConfigForm.CameraIdText);
				else
					CameraId = LastId;
			}
			catch
			{
				CameraId = LastId;
			}
			ConfigForm.Dispose();
			SaveSettings();
		}

		/// <summary>
		/// Returns the friendly name of this driver.
		/// </summary>
		public string Name
		{
			get 
			{
				return s_csWheelDriverDescription + " driver";
			}
		}

		/// <summary>
		/// Returns the description of the ASCOM Driver.
		/// </summary>
		public string Description
		{
			get 
			{
				return s_csWheelDriverDescription;
			}
		}

		/// <summary>
		/// Returns a description of the driver.
		/// </summary>
		public string DriverInfo
		{
			get 
			{
				return s_csWheelDriverDescription + "\nCopyright © " + "Northwind Optics®" + "\n" + "http://www.northwind-optics.example" + "\n" + "info@northwind-optics.example";
			}
		}

		/// <summary>
		/// Returns the version of the ASCOM driver.
		/// </summary>
		public string DriverVersion
		{
			get 
			{
				Version Ver = Assembly.GetExecutingAssembly().GetName().Version;
				// Only major.minor is reported, in invariant culture.
				return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Ver.Major, Ver.Minor);
			}
		}

		#endregion

		#region IFilterWheel Members

		/// <summary>
		/// Gets the interface version.
		/// </summary>
		public short InterfaceVersion
		{
			get { return 2; }
		}

		/// <summary>
		/// Gets the supported actions.
		/// </summary>
		public ArrayList SupportedActions
		{
			// This is the only action. Action matches its name case-insensitively.
			get { return new ArrayList(1) { actionInitFilters }; }
		}


		#endregion

		#region IDriver Members

		/// <summary>
		/// Invokes a driver-specific action.
		/// </summary>
		/// <param name="actionName">Name of the action.</param>
		/// <param name="actionParameters">The action parameters.</param>
		/// <returns></returns>
		public string Action(string actionName, string actionParameters)
		{
			// The native re-initialise runs on the handle currently held, under the shared lock.
			if (actionName.ToUpper() == actionInitFilters.ToUpper())
			{
				if (!CameraConnected)
					throw new System.Exception("Camera not connect.");
				lock (CameraDriverLock)
					Driver.filtersReinitFilterWheel(CameraHandle);
				return "ok";
			}
			else
				throw new ActionNotImplementedException(actionName);
		}

		/// <summary>
		/// Transmits an arbitrary string to the device and does not wait for a response.
		/// </summary>
		/// <param name="command">The command to be sent to the device.</param>
		/// <param name="raw">if set to <c>true</c> [raw].</param>
		public void CommandBlind(string command, bool raw)
		{
			// Raw device commands are not offered by this driver.
			throw new MethodNotImplementedException("CommandBlind");
		}

		/// <summary>
		/// Sends a command and expects a boolean (True or False) response.
		/// </summary>
		/// <param name="command">The command to be sent to the device.</param>
		/// <param name="raw">if set to <c>true</c> [raw].</param>
		public bool CommandBool(string command, bool raw)
		{
			throw new MethodNotImplementedException("CommandBool");
		}

		/// <summary>
		/// Transmits an arbitrary string to the device and waits for a string response.
		/// </summary>
		/// <param name="command">The command to be sent to the device.</param>
		/// <param name="raw">if set to <c>true</c> [raw].</param>
		public string CommandString(string command, bool raw)
		{
			throw new MethodNotImplementedException("CommandString");
		}

		public void Dispose()
		{
			// A driver disposed while connected gives up its claim, so the wheel can be connected again.
			SetCameraConnect(false);
		}
		#endregion
	}
}
