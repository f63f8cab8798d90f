// Stand-in for the ASCOM Platform: the filter wheel interface that a client program calls.
using System.Collections;

namespace ASCOM.DeviceInterface
{
	public interface IFilterWheelV2
	{
		bool Connected { get; set; }
		string Description { get; }
		string DriverInfo { get; }
		string DriverVersion { get; }
		short InterfaceVersion { get; }
		string Name { get; }
		ArrayList SupportedActions { get; }
		string Action(string actionName, string actionParameters);
		void CommandBlind(string command, bool raw);
		bool CommandBool(string command, bool raw);
		string CommandString(string command, bool raw);
		void Dispose();
		void SetupDialog();
		int[] FocusOffsets { get; }
		string[] Names { get; }
		short Position { get; set; }
	}
}
