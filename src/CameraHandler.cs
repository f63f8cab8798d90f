/*
 * Keeps a process-wide table of CameraElem records, one per claimed id, so the camera and
 * filter-wheel roles of one id share a single native handle, lock and filter position.
 * ConnectCamera either adds a role to an existing record or, when no record exists, checks a
 * global named event for a claim elsewhere, creates that event, stores a new record and opens the
 * native handle. DisconnectCamera drops roles and, once none remain, releases the handle, frees
 * the slot and closes the event. Freed slots are set to null rather than removed, so FindId skips
 * nulls.
 */
using System;
using System.Collections;
using System.Threading;

namespace ASCOM.RenlaBex
{
	/// <summary>
	/// Summary description for CameraHandler.
	/// </summary>
	public class CameraHandler
	{
		/// <summary>
		/// Zero means no id has been seen yet; GetFirstCamera resets it before each scan.
		/// </summary>
		static uint FirstCameraId = 0;

		static public void GetFirstCamera_CB(uint Id)
		{
			if (FirstCameraId == 0)
				FirstCameraId = Id;
		}

		static public uint GetFirstCamera()
		{
			FirstCameraId = 0;
			// The callback keeps the first id reported, and 0 is returned if none was.
			Driver.filtersEnumerate(new Driver.EnumCallBack(CameraHandler.GetFirstCamera_CB));
			return FirstCameraId;
		}

		static ArrayList Cameras = new ArrayList(32);

		/// <summary>
		/// On a match, i is the slot index; otherwise i ends at Cameras.Count and null is returned.
		/// </summary>
		static public CameraElem FindId(uint CameraId, out int i)
		{
			for (i = 0; i < Cameras.Count && 
				(Cameras[i] == null || ((CameraElem)Cameras[i]).CameraId != CameraId); i++);

			if (i < Cameras.Count && Cameras[i] != null)
				return (CameraElem)Cameras[i];
			else
				return null;
		}

		/// <summary>
		/// Returns 0, not the all-ones value, for an unknown id.
		/// </summary>
		static public ulong GetCameraHandle(uint CameraId)
		{
			int i;
			CameraElem e = FindId(CameraId, out i);
			if (e != null)
				return e.CameraHandle;
			else
				return 0;
		}

		static public bool ConnectCamera(uint CameraId, bool Camera, bool Filters)
		{
			int i;
			byte b = 0;
			CameraElem eExists;
			CameraElem e;

			eExists = FindId(CameraId, out i);
			if (eExists != null)
			{
				// A role that is already claimed cannot be claimed twice: asking for Filters when
				// FiltersConnect is set fails, while adding Camera to a filters-only record
				// succeeds and reuses its handle.
				if (eExists.CameraConnect && Camera || eExists.FiltersConnect && Filters)
					return false;
				if (Camera)
					eExists.CameraConnect = true;
				if (Filters)
					eExists.FiltersConnect = true;
				return true;
			}

			try
			{
				// If the named event already exists, the id counts as claimed and the connect
				// fails. OpenExisting throws when the event does not exist, and the empty catch
				// treats that as free.
				EventWaitHandle wh = EventWaitHandle.OpenExisting("Global\\CZ_MORAVIAN_INSTRUMENTS_ASCOM_CAMERA_LOCK_" + CameraId.ToString());
				wh.Close();
				return false;
			}
			catch
			{
			}

			e = new CameraElem();
			e.GlobalEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\CZ_MORAVIAN_INSTRUMENTS_ASCOM_CAMERA_LOCK_" + CameraId.ToString());

			if (Camera)
				e.CameraConnect = true;
			if (Filters)
				e.FiltersConnect = true;
			e.CameraId = CameraId;

			// Reuses the first null slot left by a disconnect before growing the list.
			for (i = 0; i < Cameras.Count && Cameras[i] != null; i++);
			if (i < Cameras.Count)
				Cameras[i] = e;
			else
				Cameras.Add(e);

			// The record is stored before the handle is opened, so on failure the else branch
			// finds it again, takes the roles back and frees the slot.
			e.CameraHandle = Driver.filtersCreate(e.CameraId);
			if (e.CameraHandle != 0xFFFFFFFFFFFFFFFF)
			{
				Driver.filtersInitialize(e.CameraHandle);
				if (Driver.filtersGetBoolean(e.CameraHandle, Driver.gbConnected, out b) == 0 || b == 0)
				{
				}
			}
			else
			{
				e.CameraHandle = 0xFFFFFFFFFFFFFFFF;
				e = FindId(CameraId, out i);
				if (Camera)
					e.CameraConnect = false;
				if (Filters)
					e.FiltersConnect = false;
				if (!e.CameraConnect && !e.FiltersConnect)
				{
					Cameras[i] = null;
					e.GlobalEvent.Close();
				}
			}

			return e.CameraHandle != 0xFFFFFFFFFFFFFFFF;
		}

		static public void DisconnectCamera(uint CameraId, bool Camera, bool Filters)
		{
			int i = 0;
			CameraElem e = FindId(CameraId, out i);
			if (e != null)
			{
				if (Camera)
					e.CameraConnect = false;
				if (Filters)
					e.FiltersConnect = false;
				if (!e.CameraConnect && !e.FiltersConnect)
				{
					Driver.filtersUnInitialize(e.CameraHandle);
					Driver.filtersRelease(e.CameraHandle);
					Cameras[i] = null;
					e.GlobalEvent.Close();
				}
			}
		}

		/// <summary>
		/// Unknown ids are ignored.
		/// </summary>
		static public void SetFilterWheel(uint CameraId, short Filter)
		{
            int i = 0;
			CameraElem e = FindId(CameraId, out i);
			if (e != null)
                e.Filter = Filter;
		}

		/// <summary>
		/// Returns false, with Filter set to 0, for an unknown id.
		/// </summary>
		static public bool GetFilterWheel(uint CameraId, out short Filter)
		{
			int i;
			CameraElem e = FindId(CameraId, out i);
			if (e != null)
			{
				Filter = e.Filter;
				return true;
			}
			else
			{
				Filter = 0;
				return false;
			}
		}
	}
}
