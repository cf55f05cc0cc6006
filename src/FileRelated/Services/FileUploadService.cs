/*
 * Carries out file operations in the upload area for a request path and file name. Each method
 * joins the config's Folders and RootPath into a root folder and wraps the inputs in PathCheck or
 * FileCheck, which check and combine them before the file system is used. CreateFile writes the
 * upload under the root and returns the path relative to the root for storage. CheckExist, GetFile
 * and Delete build the full path for a path and name by the same segment rules.
 */
using PelnoVex.FileRelated.Configs;
using PelnoVex.FileRelated.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PelnoVex.FileRelated.Services
{
    public class FileUploadService
    {
        public FileUploadService()
        {
        }

        /// <summary>
        /// 建立目錄
        /// </summary>
        /// <param name="path">
        /// 路徑,以【/】分隔
        /// </param>
        /// <param name="config">
        /// 檔案根目錄
        /// </param>
        /// <returns>
        /// 成功與否與訊息
        /// </returns>
        public Tuple<bool, string> CreateDirectory(string path, FileUploadConfig config)
        {
            // If RootPath is rooted, Path.Combine returns it alone and Folders is ignored;
            // otherwise "/data" and "uploads" give "/data/uploads".
            string folder = Path.Combine(config.Folders, config.RootPath);
            PathCheck pathchk = new PathCheck(path, folder);
            Tuple<bool, string> pathresult = pathchk.CombineRootPaths();

            if (!pathresult.Item1)
            {
                return new Tuple<bool, string>(false, pathresult.Item2);
            }

            DirectoryInfo dinfo = new DirectoryInfo(pathresult.Item2);

            // An existing directory counts as a failure, so a second call with the same path
            // returns false.
            if (dinfo.Exists)
            {
                return new Tuple<bool, string>(false, "目錄已存在");
            }

            // Create also makes any missing parent directories.
            dinfo.Create();

            return new Tuple<bool, string>(true, "");
        }

        /// <summary>
        /// 建立檔案
        /// </summary>
        /// <param name="path">
        /// 路徑,以【/】分隔
        /// </param>
        /// <param name="config">
        /// 檔案根目錄
        /// </param>
        /// <param name="filename">
        /// 檔名
        /// </param>
        /// <param name="formfile">
        /// 上傳檔案
        /// </param>
        /// <returns>
        /// 成功與否 , 訊息 , 資料庫定址字串
        /// </returns>
        public async Task<Tuple<bool, string, string>> CreateFile(string path, string filename, IFormFile formfile, FileUploadConfig config)
        {
            string folder = Path.Combine(config.Folders, config.RootPath);
            FileCheck fileChk = new(path, folder, filename);
            // The directory part is checked first, so a bad path reports its message before the
            // file name is looked at.
            var pathresult = fileChk.CombineRootPaths();

            if (!pathresult.Item1)
            {
                return new Tuple<bool, string, string>(false, pathresult.Item2, "");
            }
            // Gives the relative form: path "a/b" and file "x.pdf" give "a/b/x.pdf". That is the
            // third value returned on success, while the file itself goes to root/a/b/x.pdf under
            // the root folder.
            var dbfileresult = fileChk.CombineDBFileName();
            // This tuple overload does not apply VerifyFileName, unlike the string overload that
            // GetFile reads through.
            var fileresult = fileChk.CombineRootFileName();
            if (!dbfileresult.Item1)
            {
                return new Tuple<bool, string, string>(false, dbfileresult.Item2, "");
            }

            if (!fileresult.Item1)
            {
                return new Tuple<bool, string, string>(false, fileresult.Item2, "");
            }
            FileInfo finfo = new FileInfo(fileresult.Item2);

            if (!finfo.Exists)
            {
                fileChk.DeleteFile(fileresult.Item2);
            }

            // An empty upload writes nothing and returns failure with an empty storage path.
            if (formfile.Length > 0)
            {
                // FileMode.Create replaces an existing file. The directory is not created here, so
                // it must already exist (for example through CreateDirectory) or FileStream
                // throws.
                using (var stream = new FileStream(fileresult.Item2, FileMode.Create))
                {
                    await formfile.CopyToAsync(stream);
                }
                return new Tuple<bool, string, string>(true, "上傳成功", dbfileresult.Item2);
            }

            return new Tuple<bool, string, string>(false, "上傳失敗", "");
        }

        /// <summary>
        /// 檢查檔案是否存在
        /// </summary>
        /// <param name="path">
        /// 路徑,以【/】分隔
        /// </param>
        /// <param name="config">
        /// 檔案根目錄
        /// </param>
        /// <param name="filename">
        /// 檔名
        /// </param>
        /// <returns>
        /// 是否存在
        /// </returns>
        public async Task<bool> CheckExist(string path, string filename, IFormFile formfile, FileUploadConfig config)
        {
            // Any invalid path or name gives false, the same result as a missing file.
            bool exist = false;
            string folder = Path.Combine(config.Folders, config.RootPath);
            FileCheck fileChk = new FileCheck(path, folder, filename);
            var pathresult = fileChk.CombineRootPaths();

            if (!pathresult.Item1)
            {
                return exist;
            }
            var dbfileresult = fileChk.CombineDBFileName();
            var fileresult = fileChk.CombineRootFileName();
            if (!dbfileresult.Item1)
            {
                return exist;
            }

            if (!fileresult.Item1)
            {
                return exist;
            }

            FileInfo finfo = new FileInfo(fileresult.Item2);
            exist = finfo.Exists;
            return exist;
        }

        /// <summary>
        /// 取得檔案
        /// </summary>
        /// <param name="path">
        /// 路徑,以【/】分隔
        /// </param>
        /// <param name="config">
        /// 檔案根目錄
        /// </param>
        /// <param name="filename">
        /// 檔名
        /// </param>
        /// <returns></returns>
        public async Task<byte[]> GetFile(string path, string filename, FileUploadConfig config)
        {
            // Reads through BaseReadFile, so an invalid name, an invalid path or a missing file
            // each give an empty array.
            string folder = Path.Combine(config.Folders, config.RootPath);
            FileCheck fileChk = new FileCheck(path, folder, filename);

            return fileChk.BaseReadFile();
        }

        /// <summary>
        /// 刪除檔案
        /// </summary>
        /// <param name="path">
        /// 路徑,以【/】分隔
        /// </param>
        /// <param name="config">
        /// 檔案根目錄
        /// </param>
        /// <param name="filename">
        /// 檔名
        /// </param>
        /// <returns></returns>
        public bool Delete(string path, string filename, FileUploadConfig config)
        {
            string folder = Path.Combine(config.Folders, config.RootPath);
            FileCheck fileChk = new FileCheck(path, folder, filename);
            // Uses the tuple overload, so the name goes through the segment check only and not
            // VerifyFileName.
            Tuple<bool, string> fileresult = fileChk.CombineRootFileName();

            // Deletion is tried only when the path was built successfully; a missing file also
            // returns false.
            return fileresult.Item1 && fileChk.DeleteFile(fileresult.Item2);
        }
    }
}
