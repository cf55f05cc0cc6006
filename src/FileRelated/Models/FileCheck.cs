/*
 * Turns a slash-separated directory path and a file name into a path relative to the storage root,
 * for database storage, or a full path under a root folder, and reads or deletes that file. The
 * constructor splits the path into segments. Each Combine method splits the segments again on '/',
 * rejects any rooted segment or any segment containing a '..' part, joins the rest with
 * Path.Combine and turns backslashes into '/'. Results are (success, path-or-message) tuples,
 * except the string overload of CombineRootFileName, which returns an empty string on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PelnoVex.FileRelated.Models
{

    public class FileCheck
    {
        /// <summary>
        /// Directory segments from the constructor. PathList lets callers replace them, and
        /// CombineDBFileName and the parameterless CombineRootFileName treat a null list as empty.
        /// </summary>
        private List<string> pathlist;
        /// <summary>
        /// Root folder that only the CombineRootPaths methods put in front; it does not go through
        /// the rooted or '..' check.
        /// </summary>
        private readonly string folder;
        private string filename;
        public FileCheck()
        {
            pathlist = new List<string>();
            folder = string.Empty;
            filename = string.Empty;
        }

        /// <summary>
        /// Example: "a/b" becomes the segments ["a","b"], while an empty path gives one empty
        /// segment.
        /// </summary>
        public FileCheck(string _path, string _folder, string _filename)
        {
            pathlist = new List<string>();
            foreach (var item in _path.Split('/'))
            {
                pathlist.Add(item);
            }
            folder = _folder;
            filename = _filename;
        }

        public List<string> PathList { get => pathlist; set => pathlist = value; }
        public string FileName { get => filename; set => filename = value; }

        /// <summary>
        /// 組織路徑資料庫定址路徑
        /// </summary>
        public Tuple<bool, string> CombineDBFileName()
        {
            if (pathlist == null)
            {
                pathlist = new List<string>();
            }
            // Works on a copy, so adding the file name does not change pathlist.
            var list = pathlist.ToList();
            list.Add(filename);
            // No root folder is added here: segments ["a","b"] and file "x.pdf" give "a/b/x.pdf".
            return CombinePaths(list);
        }

        /// <summary>
        /// 組織路徑檔案定址路徑
        /// </summary>
        /// <param name="Paths">
        /// 路徑陣列
        /// </param>
        private Tuple<bool, string> CombinePaths(IEnumerable<string> Paths)
        {
            // split up any folder names into individual strings, e.g. "some/path/here"
            List<string>? subdirs = Paths?.Select(Item => Item?.TrimStart('/').TrimEnd('/').Split('/'))?.Where(Item => Item != null).SelectMany(Item => Item).ToList();
            // Rooted segments are refused because Path.Combine would drop everything before them.
            // Splitting on both separators also catches a backslash form such as "a\..", and a
            // segment like "../x" has already been split by '/' into ".." and "x".
            if (subdirs != null && subdirs.Any(dir => Path.IsPathRooted(dir) || dir.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Contains("..")))
            {
                return new Tuple<bool, string>(false, "非法的路徑");
            }

            // Path.Combine joins with the platform separator, so on Windows "a\b" is rewritten as
            // "a/b".
            string path = Path.Combine(subdirs.ToArray()).Replace("\\","/");
            return new Tuple<bool, string>(true, path);
        }

        /// <summary>
        /// Same as CombineDBFileName but with the root folder in front. The file name goes through
        /// the segment check but not through the VerifyFileName pattern.
        /// </summary>
        public Tuple<bool, string> CombineRootFileName()
        {
            if (pathlist == null)
            {
                pathlist = new List<string>();
            }
            var list = pathlist.ToList();
            list.Add(filename);
            return CombineRootPaths(list);
        }

        /// <summary>
        /// Builds only the directory under the root folder; for example, folder "root" and segments
        /// ["a","b"] give "root/a/b".
        /// </summary>
        public Tuple<bool, string> CombineRootPaths()
        {
            List<string> pathsList = new List<string>
            { 
                folder
            };

            IEnumerable<string[]>? splitItems = pathlist?.Select(Item => Item?.TrimStart('/').TrimEnd('/').Split('/'))?.Where(Item => Item != null);
            // split up any folder names into individual strings, e.g. "some/path/here"
            List<string>? subdirs = splitItems.SelectMany(Item => Item).ToList();

            if (subdirs != null && subdirs.Any(dir => Path.IsPathRooted(dir) || dir.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Contains("..")))
            {
                return new Tuple<bool, string>(false, "非法的路徑");
            }

            // The root folder stays first, so the checked segments always sit beneath it.
            pathsList.AddRange(subdirs);


            string path = Path.Combine(pathsList.ToArray()).Replace("\\","/");

            return new Tuple<bool, string>(true, path);
        }

        /// <summary>
        /// Same as the parameterless version, but the segments come from the caller instead of
        /// pathlist.
        /// </summary>
        public Tuple<bool, string> CombineRootPaths(IEnumerable<string> Paths)
        {
            List<string> pathsList = new List<string>
            {
                folder
            };

            // split up any folder names into individual strings, e.g. "some/path/here"
            List<string>? subdirs = Paths?.Select(Item => Item?.TrimStart('/').TrimEnd('/').Split('/'))?.Where(Item => Item != null).SelectMany(Item => Item).ToList();
            if (subdirs != null && subdirs.Any(dir => Path.IsPathRooted(dir) || dir.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Contains("..")))
            {
                return new Tuple<bool, string>(false, "非法的路徑");
            }

            pathsList.AddRange(subdirs);


            string path = Path.Combine(pathsList.ToArray()).Replace("\\","/");
            return new Tuple<bool, string>(true, path);
        }

        /// <summary>
        /// Returns an empty array, not null, when the name is null, the name or path fails a check,
        /// or the file does not exist.
        /// </summary>
        public byte[]? BaseReadFile()
        {
            if (filename == null)
            {
                return Array.Empty<byte>();
            }

            // The string overload gives "" for an invalid name or path, and File.Exists("") is
            // false, so that case falls through to the empty return below.
            string filepath = this.CombineRootFileName(pathlist);

            if (!File.Exists(filepath))
            {
                return Array.Empty<byte>();
            }

            return File.ReadAllBytes(filepath);
        }


        /// <summary>
        /// Text version of BaseReadFile with the same empty-string fallbacks.
        /// </summary>
        public string BaseReadText()
        {
            if (filename == null)
            {
                return string.Empty;
            }

            string filepath = this.CombineRootFileName(pathlist);

            if (!File.Exists(filepath))
            {
                return string.Empty;
            }

            return File.ReadAllText(filepath);
        }

        /// <summary>
        /// Checks the file name first, then combines the given segments and the name under the root
        /// folder. Any failure returns an empty string instead of a message.
        /// </summary>
        public string CombineRootFileName(IEnumerable<string>? paths)
        {
            if (!VerifyFileName().Item1)
            {
                return string.Empty;
            }
            if (paths == null)
            {
                paths = new List<string>();
            }
            var list = paths.ToList();
            list.Add(filename);
            var tmp = this.CombineRootPaths(list);
            return tmp.Item1 ? tmp.Item2 : string.Empty;
        }


        /// <summary>
        /// Allows only ASCII letters, digits, '_', '.' and '-', then refuses any name containing
        /// "..". For example, "report-1.pdf" passes, "a b.txt" fails the pattern and "a..b" fails
        /// the second check.
        /// </summary>
        public Tuple<bool, string> VerifyFileName()
        {
            Regex rx = new Regex(@"^[a-zA-Z0-9_.-]+$");
            if (!rx.IsMatch(FileName))
            {
                return new Tuple<bool, string>(false, "非法的檔名");
            }

            bool result = new string[] { ".." }.Any(pattern => filename.Contains(pattern));

            if (result)
            {
                return new Tuple<bool, string>(false, "非法的檔名");
            }

            return new Tuple<bool, string>(true, "合法的檔名");
        }

        /// <summary>
        /// Deletes the path passed in, not one built from the fields. A missing file, or any
        /// exception from File.Delete, gives false.
        /// </summary>
        public bool DeleteFile(string path)
        {
            if (filename == null)
            {
                return false;
            }

            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
