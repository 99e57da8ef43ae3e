/*
 * Checks the zip manager's round trip and its refusals. Single files go to the archive root, and
 * queued folders keep their own name and sub-tree. Extraction restores both. An empty list, an
 * existing target file, a missing archive or an unreadable file each give false. Progress is
 * reported through ProgressChanged and ends at 100.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Perception.Cloud;
using Xunit;

namespace Cloud.Tests
{
	public class ZipManagerTests
	{
		[Fact]
		public void CompressFiles_PutsFilesAtTheRootAndFoldersWithTheirTree_DecompressArchiveRestoresThem()
		{
			using (Scratch scratch = new Scratch())
			{
				string file = scratch.Write("in/run.cfg", "config");
				// The dotted folder name must come through whole as logs.v2 at the head of every
				// entry path.
				scratch.Write("in/logs.v2/a.log", "a");
				scratch.Write("in/logs.v2/sub/b.log", "b");
				scratch.Write("in/logs.v2/sub/deep/c.log", "c");
				string archive = Path.Combine(scratch.Folder, "out.zip");
				List<int> progress = new List<int>();
				SELDAVIKZipManager zip = new SELDAVIKZipManager();
				zip.ProgressChanged += (s, p) => progress.Add(p);

				// The folder is passed with a trailing slash, yet its entries still start with
				// logs.v2/, so the slash does not lose the folder's name.
				Assert.True(zip.CompressFiles(new List<string> { file, Path.Combine(scratch.Folder, "in/logs.v2/") }, archive));

				using (ZipArchive read = ZipFile.OpenRead(archive))
					Assert.Equal(new[] { "logs.v2/a.log", "logs.v2/sub/b.log", "logs.v2/sub/deep/c.log", "run.cfg" }, read.Entries.Select(e => e.FullName).OrderBy(n => n));
				Assert.Equal(100, progress.Last());
				string outFolder = Path.Combine(scratch.Folder, "out");
				Assert.True(zip.DecompressArchive(archive, outFolder));
				Assert.Equal("config", File.ReadAllText(Path.Combine(outFolder, "run.cfg")));
				Assert.Equal("c", File.ReadAllText(Path.Combine(outFolder, "logs.v2/sub/deep/c.log")));
			}
		}

		[Fact]
		public void CompressFiles_RefusesAnEmptyList_DecompressArchiveRefusesToOverwriteOrAMissingArchive()
		{
			using (Scratch scratch = new Scratch())
			{
				SELDAVIKZipManager zip = new SELDAVIKZipManager();
				string archive = Path.Combine(scratch.Folder, "out.zip");
				Assert.False(zip.CompressFiles(new List<string>(), archive));

				Assert.True(zip.CompressFiles(new List<string> { scratch.Write("in/a.txt", "new") }, archive));
				scratch.Write("out/a.txt", "old");
				// Extraction into a folder that already holds a.txt fails, and the old content
				// stays.
				Assert.False(zip.DecompressArchive(archive, Path.Combine(scratch.Folder, "out")));
				Assert.Equal("old", File.ReadAllText(Path.Combine(scratch.Folder, "out/a.txt")));
				Assert.False(zip.DecompressArchive(Path.Combine(scratch.Folder, "missing.zip"), Path.Combine(scratch.Folder, "out2")));

				// A folder holding a file that is gone when it is read: a link to a removed file.
				string folder = Directory.CreateDirectory(Path.Combine(scratch.Folder, "in/broken")).FullName;
				// Creates a symbolic link through the ln command, pointing at a file that is never
				// written.
				Process.Start("ln", "-s " + Path.Combine(scratch.Folder, "removed.txt") + " " + Path.Combine(folder, "removed.txt")).WaitForExit();
				// Reading the dangling link fails, so the whole compression returns false.
				Assert.False(zip.CompressFiles(new List<string> { folder }, archive));
			}
		}
	}
}
