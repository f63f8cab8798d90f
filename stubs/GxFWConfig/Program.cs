// Stand-in for the vendor's filter configuration tool: it configures nothing, and says so.
using System;

namespace GxFWConfig
{
	static class Program
	{
		static void Main()
		{
			Console.WriteLine("GxFWConfig: stand-in for the filter configuration tool; wheels in " + Environment.GetEnvironmentVariable("SFW_WHEELS"));
		}
	}
}
