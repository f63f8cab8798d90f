/*
 * Declares the P/Invoke entry points of a native filter-wheel library and the index constants
 * passed to its getters. Callers create a handle for an id, initialise it, query or command it,
 * then uninitialise and release it. The code here treats an all-ones handle as invalid. The
 * getters return a byte that callers treat as zero on failure, with the value in an out parameter
 * or in a caller-sized StringBuilder.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using ASCOM;
using ASCOM.Utilities;

namespace ASCOM.RenlaBex
{
public class Driver
{
	public Driver()
	{
	}

	/// <summary>
	/// gbpConnected and gbConnected share index 0; the code here reads the connected flag through
	/// gbConnected.
	/// </summary>
	public const uint gbpConnected = 0;
	public const uint gbConnected = 0;
	public const uint gbInitialized = 1;
	public const uint gbMicrometerFilterOffsets = 2;
	public const uint gbConfigured = 127;

	/// <summary>
	/// Indices for filtersGetInteger; giFilters yields the number of filters, which bounds the
	/// indices given to filtersEnumerateFilters and filtersSetFilter.
	/// </summary>
	public const uint giVersion1 = 0;
	public const uint giVersion2 = 1;
	public const uint giVersion3 = 2;
	public const uint giVersion4 = 3;
	public const uint giFilterWheelId = 4;
	public const uint giFilters = 5;

	/// <summary>
	/// Indices for filtersGetString; gsFWDescription is the text shown in the browse list.
	/// </summary>
	public const uint gsFWDescription = 0;
	public const uint gsManufacturer  = 1;
	public const uint gsSerialNumber  = 2;

	/// <summary>
	/// Cdecl matches the native side, which calls this delegate once per id during
	/// filtersEnumerate.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void EnumCallBack(uint Id);

	const string CameraDriverDllName = "sfw.dll";

	/// <summary>
	/// Callers test the result against the all-ones value to detect a failed create.
	/// </summary>
	[DllImport(CameraDriverDllName, EntryPoint="filtersCreate", CallingConvention=CallingConvention.Cdecl)]
	public static extern ulong filtersCreate(uint Id);
	[DllImport(CameraDriverDllName, EntryPoint="filtersConfigure", CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersConfigure(uint Id);
	[DllImport(CameraDriverDllName, EntryPoint="filtersInitialize", CallingConvention=CallingConvention.Cdecl)]
	public static extern void filtersInitialize(ulong Handle);
	[DllImport(CameraDriverDllName, EntryPoint="filtersUnInitialize", CallingConvention=CallingConvention.Cdecl)]
	public static extern void filtersUnInitialize(ulong Handle);
	[DllImport(CameraDriverDllName, EntryPoint="filtersRelease", CallingConvention=CallingConvention.Cdecl)]
	public static extern void filtersRelease(ulong Handle);
	[DllImport(CameraDriverDllName, EntryPoint="filtersEnumerate", CallingConvention=CallingConvention.Cdecl)]
	public static extern void filtersEnumerate(EnumCallBack e);
	[DllImport(CameraDriverDllName, EntryPoint="filtersGetBoolean", CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersGetBoolean(ulong Handle, uint Index, out byte Value);
	[DllImport(CameraDriverDllName, EntryPoint="filtersGetInteger", CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersGetInteger(ulong Handle, uint Index, out uint Value);
	/// <summary>
	/// String_HIGH is the most characters the native side may write; callers pass 255 with a buffer
	/// of capacity 256.
	/// </summary>
	[DllImport(CameraDriverDllName, EntryPoint="filtersGetString", CharSet = CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersGetString(ulong Handle, uint Index, [In] int String_HIGH, StringBuilder String);
	/// <summary>
	/// Reads the name, colour and offset of the filter at Index, which runs from 0 to the giFilters
	/// count minus one.
	/// </summary>
	[DllImport(CameraDriverDllName, EntryPoint="filtersEnumerateFilters", CharSet = CharSet.Ansi,CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersEnumerateFilters(ulong Handle, uint Index, [In] int String_HIGH, StringBuilder String, out uint Color, out int Offset);
	[DllImport(CameraDriverDllName, EntryPoint="filtersSetFilter", CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersSetFilter(ulong Handle, uint Index);
	[DllImport(CameraDriverDllName, EntryPoint="filtersReinitFilterWheel", CallingConvention=CallingConvention.Cdecl)]
	public static extern byte filtersReinitFilterWheel(ulong Handle);
}
}
