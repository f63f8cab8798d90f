// Stand-in for the ASCOM Platform: the exceptions that the driver throws.
using System;

namespace ASCOM
{
	public class DriverException : Exception
	{
		public DriverException(string message) : base(message)
		{
		}
	}

	public class ActionNotImplementedException : DriverException
	{
		public ActionNotImplementedException(string action) : base("Action " + action + " is not implemented by this driver")
		{
		}
	}

	public class MethodNotImplementedException : DriverException
	{
		public MethodNotImplementedException(string method) : base(method + " is not implemented by this driver")
		{
		}
	}
}
