/*
 * Takes a driver's downloaded file through its folder's life: CreateTempFolder makes root\Name,
 * IsCrc32Match checks the file against hex text, Unzip extracts it there and DeleteFolder removes
 * it. Each step records success in driver.CurrentStatus and swallows its failures, which show only
 * as null, false or an unchanged status. The folder methods rebuild the path from root and
 * driver.Name, so both must stay the same across the calls.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace General
{
    public static class FileProcess
    {
        /// <summary>
        /// Filled by the first Crc32 call and assigned only after all 256 entries are computed; two
        /// threads building it at once produce identical tables.
        /// </summary>
        private static uint[] m_crc32Table = null;

        public static string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// Creates the driver's own folder under root and returns it; null on failure.
        /// </summary>
        public static string CreateTempFolder(Driver driver, string root)
        {
            try
            {
                // CreateDirectory also succeeds when the folder already exists, and returns its
                // full path without a trailing separator, so callers add one before concatenating
                // a file name.
                return Directory.CreateDirectory(CombinePath(root, driver.Name)).FullName;
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: Failed to create temp folder. " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// True when the CRC-32 of the file equals the hex text, case ignored.
        /// </summary>
        public static bool IsCrc32Match(string file, string crc)
        {
            uint expected;
            // HexNumber takes up to eight digits in either case and no "0x" prefix, so "1a2b" and
            // "1A2B" both give 0x1A2B, while "0x1A2B", empty or null text give false.
            if (!uint.TryParse(crc, System.Globalization.NumberStyles.HexNumber, null, out expected)) return false;

            try
            {
                return Crc32(File.ReadAllBytes(file)) == expected;
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Table-driven, bit-reflected CRC-32 with the polynomial 0xEDB88320, a start value of all
        /// ones and a final complement, as zip files use; "123456789" gives 0xCBF43926 and empty
        /// data gives 0.
        /// </summary>
        private static uint Crc32(byte[] data)
        {
            if (m_crc32Table == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                m_crc32Table = table;
            }

            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                // The low byte of crc xor the input byte picks the entry, and the other 24 bits
                // shift down into it.
                crc = m_crc32Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        /// <summary>
        /// Deletes the driver's folder, and root too when nothing else is left in it; the driver
        /// is ready for a new download.
        /// </summary>
        public static void DeleteFolder(Driver driver, string root, string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                // Root is removed only when the driver's folder was its last entry, since the
                // non-recursive Delete throws on a folder that isn't empty.
                if (Directory.Exists(root) && Directory.GetFileSystemEntries(root).Length == 0)
                {
                    Directory.Delete(root);
                }
                driver.CurrentStatus = Driver.ProcessStatus.READY_FOR_DOWNLOAD;
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: Failed to delete folder. " + ex.Message);
            }
        }

        /// <summary>
        /// Extracts the downloaded file inside the driver's folder under root and sets UNZIPPED on
        /// success.
        /// </summary>
        public static void Unzip(Driver driver, string root)
        {
            string folder = CombinePath(root, driver.Name);
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(CombinePath(folder, driver.File)))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string target = Path.GetFullPath(CombinePath(folder, entry.FullName));
                        // Entries with an empty Name are directories, whose FullName ends in '/',
                        // so only the folder is made for them.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        // ExtractToFile does not create parent folders, and overwrite true lets a
                        // repeated extraction replace earlier files.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                // Reached only after every entry is out; a failure midway leaves the files
                // extracted so far and the status unchanged.
                driver.CurrentStatus = Driver.ProcessStatus.UNZIPPED;
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: Failed to unzip " + driver.File + ". " + ex.Message);
            }
        }

        /// <summary>
        /// Copies files with overwrite, and with copySubDirs the whole tree recursively; unlike the
        /// methods above, it lets exceptions through.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            Directory.CreateDirectory(destDirName);

            foreach (FileInfo file in dir.GetFiles())
            {
                file.CopyTo(CombinePath(destDirName, file.Name), true);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    DirectoryCopy(subdir.FullName, CombinePath(destDirName, subdir.Name), true);
                }
            }
        }

        /// <summary>
        /// Replaces every character that a file name can't hold with '_'.
        /// </summary>
        public static string ConvertToValidFilename(string filename)
        {
            // The invalid set is the platform's; on Windows "a:b?.txt" becomes "a_b_.txt".
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(c, '_');
            }
            return filename;
        }
    }
}
