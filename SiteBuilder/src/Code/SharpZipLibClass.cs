/*
 * Wraps SharpZipLib to compress a file or a whole directory tree into one archive, with a chosen
 * level and password, and to extract an archive into a folder. Zip checks what kind of path it was
 * given and calls either ZipFolder or ZipFile. ZipFolder opens the output stream and walks the
 * tree recursively through ZipFolderEntries. Exceptions inside the copy loops are swallowed and
 * reported as false. The path overload of UnZip opens the file and hands it to the stream
 * overload, which closes the stream. That overload skips any entry that would land outside the
 * target folder and any entry whose name contains Thumbs.db.
 */
using System;
using System.Web;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace SharpZipLib
{
    public class ZipClass
    {
        /// <summary>
        /// The directory test comes first. A path that is neither a directory nor a file returns
        /// false without creating any archive.
        /// </summary>
        public static bool Zip(string FileToZip, string ZipedFile, int CompressLevel, string Password)
        {
            if (Directory.Exists(FileToZip))
            {
                return ZipFolder(FileToZip, ZipedFile, CompressLevel, Password);
            }

            if (File.Exists(FileToZip))
            {
                return ZipFile(FileToZip, ZipedFile, CompressLevel, Password);
            }
            return false;
        }

        /// <summary>
        /// File.Create overwrites any existing archive. The level and password are set before the
        /// first entry is written. An empty parent name makes the top folder's own name the root
        /// entry of the archive.
        /// </summary>
        private static bool ZipFolder(string FolderToZip, string ZipedFile, int CompressLevel, string Password)
        {
            if (!Directory.Exists(FolderToZip))
            {
                return false;
            }

            using ZipOutputStream ZipStream = new ZipOutputStream(File.Create(ZipedFile));
            ZipStream.SetLevel(CompressLevel);
            ZipStream.Password = Password;
            bool res = ZipFolderEntries(FolderToZip, ZipStream, "");
            // Finish writes the zip central directory. Without it, readers cannot list the
            // archive's entries.
            ZipStream.Finish();
            ZipStream.Close();
            return res;
        }


        /// <summary>
        /// Writes a directory entry for FolderToZip, then one entry for each file in it, then
        /// recurses into each subfolder with the parent path extended by this folder's name. For
        /// example, zipping "C:\site" gives the entries "site/" and "site/a.htm", and the subfolder
        /// img is processed with the parent "site".
        /// </summary>
        private static bool ZipFolderEntries(string FolderToZip, ZipOutputStream s, string ParentFolderName)
        {
            bool res = true;
            string[] folders, filenames;
            ZipEntry entry = null;
            FileStream fs = null;
            Crc32 crc = new Crc32();

            try
            {
                // create folder entry
                entry =
                    new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/"));
                s.PutNextEntry(entry);
                s.Flush();

                // check file list
                filenames = Directory.GetFiles(FolderToZip);
                foreach (string file in filenames)
                {
                    // open file
                    fs = File.OpenRead(file);

                    String fileName =
                        Path.Combine(ParentFolderName,
                                     Path.GetFileName(FolderToZip) +"/" + Path.GetFileName(file));
                    // A leading slash appears when Path.GetFileName returns "" for a folder path
                    // ending in a separator. For example, "C:\site\" yields "/a.htm", which is
                    // trimmed to "a.htm".
                    if (fileName.StartsWith("/"))
                    {
                        fileName = fileName.Substring(1);
                    }
                    // create zip entry
                    entry = new ZipEntry(fileName);
                    // The entry gets the current time, not the file's own modification time.
                    entry.DateTime = DateTime.Now;
                    // The length is set before PutNextEntry, so the entry header already carries
                    // the size.
                    entry.Size = fs.Length;

                    // Set Zip file Entry
                    s.PutNextEntry(entry);

                    // The buffer is capped at 1024*10240 = 10,485,760 bytes, and a smaller file
                    // gets a buffer exactly its length. For example, a 3000-byte file gets a
                    // 3000-byte buffer. An empty file gets a zero-length buffer and skips the
                    // loop, because 0 < 0 is false.
                    long sourceBytes = 1024 * 10240;
                    if (sourceBytes > fs.Length)
                    {
                        sourceBytes = fs.Length;
                    }

                    byte[] buffer = new byte[sourceBytes];
                    int sizeRead = 0;
                    while (sizeRead < fs.Length)
                    {
                        var read = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, read);

                        sizeRead += read;
                    }

                    fs.Close();
                }
            }
            catch
            {
                // Any failure stops the remaining files of this folder only. Subfolders below are
                // still visited, and the false is kept for the return value.
                res = false;
            }
            finally
            {
                // Closes a file left open when an exception broke out of the loop. After a normal
                // pass the file is already closed, and closing it again does nothing.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (entry != null)
                {
                    entry = null;
                }
            }


            // add all contain folder.
            folders = Directory.GetDirectories(FolderToZip);
            // GetDirectories sits outside the try, so its exceptions reach the caller. A false
            // from any subfolder returns at once and skips the remaining sibling folders.
            foreach (string folder in folders)
            {
                if (!ZipFolderEntries(folder, s,
                                    Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip))))
                {
                    return false;
                }
            }
            return res;
        }

        /// <summary>
        /// Unlike the folder path, a missing file throws instead of returning false. The entry name
        /// is only the file name, so no directory part is stored.
        /// </summary>
        private static bool ZipFile(string FileToZip, string ZipedFile, int CompressLevel, string Password)
        {
            if (!File.Exists(FileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }

            FileStream StreamToZip = null;
            ZipOutputStream ZipStream = null;
            ZipEntry ZipEntry = null;
            bool res = true;
            try
            {
                StreamToZip = File.OpenRead(FileToZip);
                long fileSize = StreamToZip.Length;
                ZipStream = new ZipOutputStream(File.Create(ZipedFile));
                ZipStream.Password = Password;
                ZipEntry = new ZipEntry(Path.GetFileName(FileToZip));

                ZipStream.PutNextEntry(ZipEntry);

                ZipStream.SetLevel(CompressLevel);
                // Uses the same 10,485,760-byte cap and exact-size rule as the folder copy.
                long sourceBytes = 1024 * 10240;
                if (sourceBytes > fileSize)
                {
                    sourceBytes = fileSize;
                }
                byte[] buffer = new byte[sourceBytes];
                int sizeRead = 0;
                while (sizeRead < fileSize)
                {
                    var read = StreamToZip.Read(buffer, 0, buffer.Length);
                    ZipStream.Write(buffer, 0, read);

                    sizeRead += read;
                }
                StreamToZip.Close();
            }
            catch
            {
                res = false;
            }
            finally
            {
                if (ZipEntry != null)
                {
                    ZipEntry = null;
                }
                if (ZipStream != null)
                {
                    // Finish and Close run even after a failed copy, so the archive file is left
                    // on disk with whatever was written.
                    ZipStream.Finish();
                    ZipStream.Close();
                }
                if (StreamToZip != null)
                {
                    StreamToZip.Close();
                    StreamToZip = null;
                }
            }

            return res;
        }
    }

    public class UnZipClass
    {
        /// <summary>
        /// A missing archive returns silently. The opened stream passes to the other overload,
        /// which closes it.
        /// </summary>
        public static void UnZip(string FileToUpZip, string UnZipFolder, string Password)
        {
            if (!File.Exists(FileToUpZip))
            {
                return;
            }

            Stream streamUnZip = File.OpenRead(FileToUpZip);
            UnZip(streamUnZip, UnZipFolder, Password);
        }

        /// <summary>
        /// Creates the target folder if needed. The caller's stream is closed in every case, and
        /// exceptions still propagate because there is no catch.
        /// </summary>
        public static void UnZip(Stream stream, string ZipedFolder, string Password)
        {
            if (!Directory.Exists(ZipedFolder))
            {
                Directory.CreateDirectory(ZipedFolder);
            }

            string baseFolder = Path.GetFullPath(ZipedFolder);
            // The trailing separator makes the prefix test exact. With target "C:\out", an entry
            // "../x.txt" resolves to "C:\x.txt" and is skipped, and "C:\out2\y" does not match
            // "C:\out\".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            ZipInputStream s = null;
            ZipEntry theEntry = null;
            FileStream streamWriter = null;
            try
            {
                s = new ZipInputStream(stream);
                s.Password = Password;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Entries with empty names are ignored.
                    if (theEntry.Name != string.Empty)
                    {
                        string fileName = Path.Combine(ZipedFolder, theEntry.Name);
                        string fullPath = Path.GetFullPath(fileName);
                        if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // Names ending in a slash or backslash are directory entries, so only the
                        // folder is created.
                        if (fileName.EndsWith("/") || fileName.EndsWith("\\"))
                        {
                            Directory.CreateDirectory(fileName);
                        }
                        else
                        {
                            // The match is case-insensitive and applies anywhere in the path,
                            // including folder names.
                            if (fileName.IndexOf("Thumbs.db", StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                continue;
                            }

                            // The parent folder is created here because a file entry may come
                            // before its directory entry, or have none.
                            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                            streamWriter = File.Create(fileName);

                            int size = 2048;
                            byte[] data = new byte[2048];

                            while (true)
                            {
                                // Read returns 0 at the end of the current entry's data, which
                                // ends this 2048-byte copy loop.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }

                            }

                            // The field still refers to the closed writer, so the finally block
                            // may close it again, which does nothing.
                            streamWriter.Close();
                        }
                    }
                }
                s.Close();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (streamWriter != null)
                {
                    streamWriter.Close();
                    streamWriter = null;
                }
                if (theEntry != null)
                {
                    theEntry = null;
                }
                if (s != null)
                {
                    s.Close();
                    s = null;
                }
            }
        }




    }
}
