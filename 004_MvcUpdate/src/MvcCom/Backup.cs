/*
 * Builds and unpacks update packages under one root folder. Zip packs the whole folder named like
 * the zip. ZipFolderDiff packs only the files of the newer folder that are missing from, or differ
 * byte for byte from, the older folder. UnZip restores a zip into the folder named like it. Both
 * packing methods go through Write, which recreates the zip and stores each entry under its path
 * relative to the packed folder.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace MvcCom
{
    /// <summary>
    /// 更新包: 根目录下的 yyyyMMdd.zip 是同名日期目录的压缩, 两个日期目录的增量也压成一个 zip.
    /// </summary>
    public class Backup
    {
        private readonly string strRoot;

        public Backup(string strRoot)
        {
            this.strRoot = strRoot;
        }

        /// <summary>
        /// 把与 zip 同名的目录压缩为根目录下的 zip, 返回压入的文件数
        /// </summary>
        public int Zip(string strZipFile)
        {
            // For example, "abc.zip" packs the folder root/abc into root/abc.zip.
            string strFolder = Path.Combine(strRoot, Path.GetFileNameWithoutExtension(strZipFile));
            // A missing folder gives 0, and no zip is created or deleted.
            if (!Directory.Exists(strFolder))
                return 0;
            return Write(strZipFile, strFolder, Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// 把 strTo 目录中新增或与 strFrom 目录中不同的文件压缩为根目录下的 zip, 返回压入的文件数
        /// </summary>
        public int ZipFolderDiff(string strZipFile, string strFrom, string strTo)
        {
            string strFromFolder = Path.Combine(strRoot, strFrom), strToFolder = Path.Combine(strRoot, strTo);
            var changed = Directory.GetFiles(strToFolder, "*", SearchOption.AllDirectories).Where(f =>
            {
                // The relative path drops the newer folder's prefix and its separator. For
                // example, root/B/x/y.txt becomes x/y.txt and is compared with root/A/x/y.txt.
                string strOld = Path.Combine(strFromFolder, f.Substring(strToFolder.Length + 1));
                return !File.Exists(strOld) || !File.ReadAllBytes(strOld).SequenceEqual(File.ReadAllBytes(f));
            }).ToArray();
            // When nothing changed, no zip is written and any existing zip of that name is left
            // untouched.
            return changed.Length > 0 ? Write(strZipFile, strToFolder, changed) : 0;
        }

        /// <summary>
        /// 把根目录下的 zip 解到与它同名的目录
        /// </summary>
        public void UnZip(string strZipFile)
        {
            string strFolder = Path.Combine(strRoot, Path.GetFileNameWithoutExtension(strZipFile));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(strRoot, strZipFile)))
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string strFile = Path.Combine(strFolder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                    // Folder entries have an empty Name because their FullName ends in '/'.
                    if (entry.Name.Length > 0) // 目录项只建目录
                        entry.ExtractToFile(strFile, true);
                }
        }

        private int Write(string strZipFile, string strFolder, string[] files)
        {
            // File.Delete does nothing for a missing file, so Create mode always starts an empty
            // archive.
            File.Delete(Path.Combine(strRoot, strZipFile)); // 重新生成
            using (ZipArchive zip = ZipFile.Open(Path.Combine(strRoot, strZipFile), ZipArchiveMode.Create))
                foreach (string f in files)
                    zip.CreateEntryFromFile(f, f.Substring(strFolder.Length + 1).Replace('\\', '/'));
            return files.Length;
        }
    }
}
