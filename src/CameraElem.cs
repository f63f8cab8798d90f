/*
 * Per-id record shared by the drivers of one wheel: its claims, native handle, call lock, last
 * filter and the named claim event.
 */
using System.Threading;

namespace ASCOM.RenlaBex
{
	/// <summary>
	/// Summary description for CameraElem.
	/// </summary>
	public class CameraElem
	{
		public bool CameraConnect = false;
		public bool FiltersConnect = false;
		public ulong CameraHandle = 0xFFFFFFFFFFFFFFFF;
		public uint CameraId = 0;
		public object CameraDriverLock = new object();
		public short Filter = 0;

		public EventWaitHandle GlobalEvent;
	}
}
