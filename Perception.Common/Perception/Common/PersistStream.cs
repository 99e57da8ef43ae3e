/*
 * Adapts a MemoryStream to the COM IStream interface by routing each COM call to the matching
 * stream member. Any requested count or position is written through the optional out pointers,
 * which are skipped when null. Commit, Revert and region locking do nothing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Perception.Common
{
	/// <summary>
	/// A memory stream that is also a COM stream, so that a COM stream's content can be copied into it
	/// (IStream.CopyTo) and then read as a .NET stream.
	/// </summary>
	public class PersistStream : MemoryStream, IStream
	{
		void IStream.Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = Read(pv, 0, cb);
			if (pcbRead != IntPtr.Zero)
			{
				Marshal.WriteInt32(pcbRead, read);
			}
		}

		void IStream.Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			Write(pv, 0, cb);
			if (pcbWritten != IntPtr.Zero)
			{
				Marshal.WriteInt32(pcbWritten, cb);
			}
		}

		void IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			long position = Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (plibNewPosition != IntPtr.Zero)
			{
				Marshal.WriteInt64(plibNewPosition, position);
			}
		}

		void IStream.SetSize(long libNewSize)
		{
			SetLength(libNewSize);
		}

		void IStream.CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			// Copies at most cb bytes from the current position in a single buffer, so a cb beyond
			// the remaining length is cut to what is left; both reported counts are the bytes
			// read.
			byte[] buffer = new byte[Math.Min(cb, Length - Position)];
			int read = Read(buffer, 0, buffer.Length);
			pstm.Write(buffer, read, IntPtr.Zero);
			if (pcbRead != IntPtr.Zero)
			{
				Marshal.WriteInt64(pcbRead, read);
			}
			if (pcbWritten != IntPtr.Zero)
			{
				Marshal.WriteInt64(pcbWritten, read);
			}
		}

		void IStream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2, cbSize = Length };
		}

		void IStream.Clone(out IStream ppstm)
		{
			PersistStream clone = new PersistStream();
			// The clone holds its own copy of all content at the same position, so later changes
			// to either stream don't reach the other.
			WriteTo(clone);
			clone.Position = Position;
			ppstm = clone;
		}

		void IStream.Commit(int grfCommitFlags) { }
		void IStream.Revert() { }
		void IStream.LockRegion(long libOffset, long cb, int dwLockType) { }
		void IStream.UnlockRegion(long libOffset, long cb, int dwLockType) { }
	}
}
