// Stand-in for the packed storage library (Perception.NSS): a storage file holds nested storages
// (folders) and streams (files). Here a packed storage file is a zip archive: a storage is a folder
// path inside it and a stream an entry, read into memory and handed out as a COM IStream. A file that
// is not a packed storage leaves the storage null without throwing.
using System;
using System.IO;
using System.IO.Compression;
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices.ComTypes;

namespace Perception.NSS
{
	[Flags]
	public enum nssFlags
	{
		Read = 0x0001,
		Write = 0x0002,
		Compression = 0x0100,
	}

	public interface INSSStorage
	{
		void OpenStorage(string bstrName, nssFlags Flags, out INSSStorage ppStorage);
		void OpenStream(string bstrName, nssFlags Flags, out INSSStream ppStream);
	}

	public interface INSSStream
	{
	}

	public class NSSFiles
	{
		/// <summary>
		/// Opens the root storage of a packed file; ppStorage is null when the file is no packed
		/// storage.
		/// </summary>
		public void OpenStorage(string bstrFileName, nssFlags Flags, out INSSStorage ppStorage)
		{
			ppStorage = null;
			MemoryStream content = new MemoryStream(File.ReadAllBytes(bstrFileName));
			ZipArchive archive;
			try
			{
				archive = new ZipArchive(content, ZipArchiveMode.Read);
			}
			catch (InvalidDataException)
			{
				return;
			}
			ppStorage = new NSSStorage(archive, string.Empty);
		}
	}

	internal class NSSStorage : INSSStorage
	{
		private readonly ZipArchive m_Archive;
		private readonly string m_strPath;

		internal NSSStorage(ZipArchive archive, string path)
		{
			m_Archive = archive;
			m_strPath = path;
		}

		public void OpenStorage(string bstrName, nssFlags Flags, out INSSStorage ppStorage)
		{
			ppStorage = null;
			string path = m_strPath + bstrName + "/";
			foreach (ZipArchiveEntry entry in m_Archive.Entries)
			{
				if (entry.FullName.StartsWith(path, StringComparison.OrdinalIgnoreCase))
				{
					ppStorage = new NSSStorage(m_Archive, path);
					return;
				}
			}
		}

		public void OpenStream(string bstrName, nssFlags Flags, out INSSStream ppStream)
		{
			ppStream = null;
			foreach (ZipArchiveEntry entry in m_Archive.Entries)
			{
				if (string.Equals(entry.FullName, m_strPath + bstrName, StringComparison.OrdinalIgnoreCase))
				{
					MemoryStream data = new MemoryStream();
					using (Stream source = entry.Open())
						source.CopyTo(data);
					ppStream = new NSSStream(bstrName, data);
					return;
				}
			}
		}
	}

	/// <summary>
	/// A read-only stream of a packed storage, reached as a COM IStream.
	/// </summary>
	internal class NSSStream : INSSStream, IStream
	{
		private readonly string m_strName;
		private readonly MemoryStream m_Data;

		internal NSSStream(string name, MemoryStream data)
		{
			m_strName = name;
			m_Data = data;
			m_Data.Position = 0;
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = m_Data.Read(pv, 0, cb);
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt32(pcbRead, read);
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			long position = m_Data.Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (plibNewPosition != IntPtr.Zero)
				Marshal.WriteInt64(plibNewPosition, position);
		}

		public void Stat(out STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new STATSTG();
			pstatstg.type = 2; // STGTY_STREAM
			pstatstg.cbSize = m_Data.Length;
			pstatstg.pwcsName = m_strName;
		}

		public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			byte[] buffer = new byte[Math.Max(0, Math.Min(cb, m_Data.Length - m_Data.Position))];
			int read = m_Data.Read(buffer, 0, buffer.Length);
			pstm.Write(buffer, read, IntPtr.Zero);
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt64(pcbRead, read);
			if (pcbWritten != IntPtr.Zero)
				Marshal.WriteInt64(pcbWritten, read);
		}

		public void Clone(out IStream ppstm)
		{
			ppstm = new NSSStream(m_strName, new MemoryStream(m_Data.ToArray()));
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			throw new NotSupportedException("The packed storage is opened read-only.");
		}

		public void SetSize(long libNewSize)
		{
			throw new NotSupportedException("The packed storage is opened read-only.");
		}

		public void Commit(int grfCommitFlags)
		{
		}

		public void Revert()
		{
		}

		public void LockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		public void UnlockRegion(long libOffset, long cb, int dwLockType)
		{
		}
	}
}
