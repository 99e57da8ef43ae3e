// Stand-in for ole32: there is no COM here. A "COM server" is the managed stand-in class itself, and a stream on a
// global memory block is a managed stream over a copy of that block (its size is the allocator's size of the block).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Perception.Win32
{
	public static class Ole32
	{
		/// <summary>Class id of the program's executable COM servers.</summary>
		public static readonly Guid percExeServerGuid = new Guid("5C836B92-80CE-11D5-8EFC-005004ED952C");

		/// <summary>Creates the server's class; the stand-in class is managed, so no executable is started.</summary>
		public static TInterface CoCreateExecutableComObject<TClass, TInterface>(Guid clsid, string strExecutable, bool bRegister)
			where TClass : new()
		{
			return (TInterface)(object)new TClass();
		}

		[DllImport("libc")]
		static extern UIntPtr malloc_usable_size(IntPtr block);

		public static int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, ref IStream ppstm)
		{
			byte[] data = new byte[0];
			if (hGlobal != IntPtr.Zero)
			{
				data = new byte[(int)malloc_usable_size(hGlobal).ToUInt32()];
				Marshal.Copy(hGlobal, data, 0, data.Length);
				if (fDeleteOnRelease)
				{
					Marshal.FreeHGlobal(hGlobal);
				}
			}
			ppstm = new GlobalStream(data);
			return 0;
		}

		/// <summary>A COM stream over memory.</summary>
		class GlobalStream : MemoryStream, IStream
		{
			public GlobalStream(byte[] data)
			{
				Write(data, 0, data.Length);
				Position = 0;
			}

			public void Read(byte[] pv, int cb, IntPtr pcbRead)
			{
				int read = Read(pv, 0, cb);
				if (pcbRead != IntPtr.Zero)
				{
					Marshal.WriteInt32(pcbRead, read);
				}
			}

			public void Write(byte[] pv, int cb, IntPtr pcbWritten)
			{
				Write(pv, 0, cb);
				if (pcbWritten != IntPtr.Zero)
				{
					Marshal.WriteInt32(pcbWritten, cb);
				}
			}

			public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
			{
				long position = Seek(dlibMove, (SeekOrigin)dwOrigin);
				if (plibNewPosition != IntPtr.Zero)
				{
					Marshal.WriteInt64(plibNewPosition, position);
				}
			}

			public void SetSize(long libNewSize) => SetLength(libNewSize);

			public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
			{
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

			public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
			{
				pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2 /* STGTY_STREAM */, cbSize = Length };
			}

			public void Commit(int grfCommitFlags) { }
			public void Revert() { }
			public void LockRegion(long libOffset, long cb, int dwLockType) { }
			public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
			public void Clone(out IStream ppstm) => ppstm = new GlobalStream(ToArray()) { Position = Position };
		}
	}
}
