namespace Perception.Cloud
{
    using SELDAVIKReporting;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Perception.Cloud.Interfaces;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Compression manager that uses System.IO.Compression to create compressed archives and extract compressed archives
    /// </summary>
    public class SELDAVIKZipManager : ICompressionManager
    {

        /// <summary>
        /// Packages a list of files into a single zip archive
        /// </summary>
        /// <param name="fileList">list of absolute file paths to compress, \ must be present</param>
        /// <param name="outputArchive">absolute path to the output archive, \ must be present</param>
        /// <returns>true if okay, false if error</returns>
        public override bool CompressFiles(List<string> fileList, string outputArchive)
        {
            FileStream archiveStream = new FileStream(outputArchive, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete);
            ZipArchive zip = new ZipArchive(archiveStream, ZipArchiveMode.Create, true);

            if (fileList.Count <= 0)
            {
                SELDAVIKLogger.Instance.LogError("Skipping compression, no files specified");
                zip.Dispose();
                archiveStream.Dispose();
                return false;
            }

            var success = true;
            SELDAVIKLogger.Instance.LogMessage("Adding files to archive " + outputArchive + "...");
            try
            {
                foreach (string file in fileList)
                {
                    SELDAVIKLogger.Instance.LogMessage("Adding file " + file + " to archive");
                    if (File.GetAttributes(file).HasFlag(FileAttributes.Directory))
                    {
                        AddDirectory(outputArchive, file, true, zip);
                    }
                    else
                    {
                        AddFileToArchiveStream(file, Path.GetFileName(file), zip);
                    }
                }
            }
            catch (Exception e)
            {
                SELDAVIKLogger.Instance.LogError("Error adding files to archive: " + e.Message);
                success = false;
            }

            zip.Dispose();
            archiveStream.Dispose();

            return success;
        }

        /// <summary>
        /// Add all files and directories in a directory to an archive.
        /// </summary>
        /// <param name="targetArchive">Archive being created (to prevent it from added to itself).</param>
        /// <param name="directory">Directory to add to archive.</param>
        /// <param name="recursive">Should files in additional directories be added?</param>
        /// <returns></returns>
        private bool AddDirectory(string targetArchive, string directory, bool recursive, ZipArchive archive)
        {
            return AddDirectory(targetArchive, "", directory, recursive, archive);
        }

        /// <summary>
        /// Add all files and directories in a directory to an archive.
        /// </summary>
        /// <param name="targetArchive">Archive being created (to prevent it from added to itself).</param>
        /// <param name="topdir"></param>
        /// <param name="directory">Directory to add to archive.</param>
        /// <param name="recursive">Should files in additional directories be added?</param>
        /// <returns></returns>
        private bool AddDirectory(string targetArchive, string topdir, string directory, bool recursive, ZipArchive archive)
        {
            DirectoryInfo dir = new DirectoryInfo(directory);

            FileInfo[] fileInfos = dir.GetFiles();

            DirectoryInfo[] dirInfos = dir.GetDirectories();

            foreach (FileInfo fileInfo in fileInfos)
            {
                string filepath = dir.Name + "/" + fileInfo.Name;

                if (!String.IsNullOrEmpty(topdir))
                {
                    filepath = topdir + filepath;
                }

                AddFileToArchiveStream(fileInfo.FullName, filepath, archive);
            }

            if (recursive)
            {
                string topdir2 = topdir + dir.Name + "/";

                foreach (DirectoryInfo dirInfo in dirInfos)
                {
                    AddDirectory(targetArchive, topdir2, dirInfo.FullName, recursive, archive);
                }
            }

            return true;
        }

        /// <summary>
        /// Attempts to add the file on the filesystem to the zip archive at the archiveEntry path in the archive
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="archiveEntry"></param>
        /// <param name="archive"></param>
        /// <returns></returns>
        private void AddFileToArchiveStream(string filePath, string archiveEntry, ZipArchive archive)
        {
            FileStream fileStream = null; 
            try
            {
                fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
                using (var writer = archive.CreateEntry(archiveEntry).Open())
                using (StreamWriter streamWriter = new StreamWriter(writer))
                {
                    byte[] buffer = new byte[102400];
                    double totalBytes = 0.0;
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, 102400)) > 0)
                    {
                        totalBytes += bytesRead;
                        streamWriter.BaseStream.Write(buffer, 0, bytesRead);
                        OnProgressChanged((Int32)((totalBytes / fileStream.Length) * 100.0));
                    }
                }
            }
            catch (Exception e)
            {
                SELDAVIKLogger.Instance.LogError($"Error adding file '{filePath}' to archive: {e.Message}");
                throw;
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Extracts all files from an archive at the file path into the extraction path
        /// </summary>
        /// <param name="inputArchive"></param>
        /// <param name="extractionPath"></param>
        /// <returns></returns>
        public override bool DecompressArchive(string inputArchive, string extractionPath)
        {
            if(!File.Exists(inputArchive))
            {
                return false;
            }
            try
            {
                ZipFile.ExtractToDirectory(inputArchive, extractionPath);
            } 
            catch(Exception e)
            {
                SELDAVIKLogger.Instance.LogError("Error decompressing archive: " + e.Message);
                return false;
            }
            
            return true;
        }
    }
}
