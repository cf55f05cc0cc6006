/*
 * Builds a directory path under a root folder from a slash-separated path, by the same rules as
 * FileCheck.CombineRootPaths. The path is split into segments on '/'. A rooted segment, or one
 * containing '..', makes it fail with a message; otherwise the segments are joined after the root
 * with '/' separators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PelnoVex.FileRelated.Models
{

    public class PathCheck
    {
        private List<string> pathlist;
        private readonly string folder;
        public PathCheck()
        {
            pathlist = new List<string>();
            folder = string.Empty;
        }

        /// <summary>
        /// For example, path "a/b" with folder "root" combines to "root/a/b", while "a/../b" is
        /// rejected.
        /// </summary>
        public PathCheck(string _path, string _folder)
        {
            pathlist = new List<string>();
            foreach (var item in _path.Split('/'))
            {
                pathlist.Add(item);
            }
            folder = _folder;
        }

        public List<string> PathList { get => pathlist; set => pathlist = value; }

        public Tuple<bool, string> CombineRootPaths()
        {
            List<string> pathsList = new List<string>
            {
                folder
            };

            IEnumerable<string[]>? splitItems = PathList?.Select(Item => Item?.TrimStart('/').TrimEnd('/').Split('/'))?.Where(Item => Item != null);
            // split up any folder names into individual strings, e.g. "some/path/here"
            List<string>? subdirs = splitItems.SelectMany(Item => Item).ToList();

            if (subdirs != null && subdirs.Any(dir => Path.IsPathRooted(dir) || dir.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Contains("..")))
            {
                return new Tuple<bool, string>(false, "非法的路徑");
            }

            pathsList.AddRange(subdirs);


            string path = Path.Combine(pathsList.ToArray()).Replace("\\","/");
            return new Tuple<bool, string>(true, path);
        }
    }
}
