/*
 * Compares a project file's item list with the files on disk. The constructor loads the project
 * once and collects the Include values of Compile, Content, None and EmbeddedResource items, split
 * on ';'. CheckLostFile reports includes without wildcards whose file is missing.
 * CheckUnIncludeFile turns each include into a case-insensitive regex and reports the disk files
 * that no include matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace MvcCom
{
    /// <summary>
    /// 检查项目文件: 项目中包含但磁盘上缺失的文件, 以及磁盘上有而项目未包含的文件 (bin 与 obj 除外).
    /// 项目项的 Include 可含通配符 * 与 **, 路径分隔符 \ 与 / 通用.
    /// </summary>
    public class ProjectFileCheck
    {
        private readonly string strProjectDir;
        private readonly string strProjectFile;
        private readonly List<string> includes = new List<string>();

        public ProjectFileCheck(string strProjectFile)
        {
            this.strProjectFile = Path.GetFullPath(strProjectFile);
            strProjectDir = Path.GetDirectoryName(this.strProjectFile);
            XmlDocument doc = new XmlDocument();
            doc.Load(this.strProjectFile);
            // Matching on local-name() finds items whether or not the project uses the MSBuild XML
            // namespace.
            foreach (XmlNode node in doc.SelectNodes("//*[local-name()='ItemGroup']/*[@Include]"))
                if (node.LocalName == "Compile" || node.LocalName == "Content" || node.LocalName == "None" || node.LocalName == "EmbeddedResource")
                    includes.AddRange(node.Attributes["Include"].Value.Split(';').Select(s => s.Trim().Replace('\\', '/')).Where(s => s.Length > 0));
        }

        /// <summary>项目中包含但缺失的文件</summary>
        public List<string> CheckLostFile()
        {
            // Wildcard includes are skipped, since they name no single file.
            return includes.Where(s => s.IndexOf('*') < 0 && !File.Exists(Path.Combine(strProjectDir, s))).ToList();
        }

        /// <summary>未在项目中包含的文件</summary>
        public List<string> CheckUnIncludeFile()
        {
            List<Regex> patterns = includes.Select(s => new Regex("^" + Regex.Escape(s).Replace(@"\*\*/", "(.*/)?").Replace(@"\*", "[^/]*") + "$", RegexOptions.IgnoreCase)).ToList();
            return Directory.GetFiles(strProjectDir, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(strProjectDir.Length + 1).Replace('\\', '/'))
                .Where(f => !f.StartsWith("bin/") && !f.StartsWith("obj/") && Path.Combine(strProjectDir, f) != strProjectFile)
                .Where(f => !patterns.Any(p => p.IsMatch(f)))
                .OrderBy(f => f).ToList();
        }

        /// <summary>删除目录下符合掩码的文件</summary>
        public void DeleteFoldFile(string strPath, string strMask)
        {
            // Only the top level of the folder is searched, and a missing folder is a no-op.
            if (Directory.Exists(strPath))
                foreach (string strFile in Directory.GetFiles(strPath, strMask))
                    File.Delete(strFile);
        }
    }
}
