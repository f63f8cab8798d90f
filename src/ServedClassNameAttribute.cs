using System;

namespace ASCOM.RenlaBex
{
	/// <summary>
	/// The name under which a driver class is served.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ServedClassNameAttribute : Attribute
	{
		public string DisplayName;

		public ServedClassNameAttribute(string servedClassName)
		{
			DisplayName = servedClassName;
		}
	}
}
