/*
 * Exercises FileUploadService against the real disk. xUnit builds a new instance for each test, so
 * each test gets its own temp folder under a fresh GUID, and Dispose deletes it afterwards.
 * Expected locations are built by hand as Folders, then RootPath, then the request folder. Results
 * are compared as whole tuples, which checks the flag and the message together. Besides the normal
 * create, read, check and delete paths, it covers empty uploads, missing files, ".." folders and
 * names containing spaces.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.FileRelated.Configs;
using PelnoVex.FileRelated.Models;
using PelnoVex.FileRelated.Services;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PelnoVex.Tests
{
    public class FileTests : IDisposable
    {
        private readonly FileUploadService _service = TestServices.Build().GetRequiredService<FileUploadService>();
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so separate test instances never
        /// share a folder.
        /// </summary>
        private readonly FileUploadConfig _config = new FileUploadConfig
        {
            Folders = Path.Combine(Path.GetTempPath(), "pelnovex-" + Guid.NewGuid().ToString("N")),
            RootPath = "uploads"
        };
        /// <summary>
        /// Mixing Chinese and ASCII makes the byte comparisons fail if any step re-encodes the
        /// text.
        /// </summary>
        private readonly byte[] _content = Encoding.UTF8.GetBytes("檔案內容 file content");

        public void Dispose()
        {
            // Some tests never create the folder, and Directory.Delete throws on a missing path.
            if (Directory.Exists(_config.Folders))
            {
                Directory.Delete(_config.Folders, true);
            }
        }

        /// <summary>
        /// The form's own file name is only metadata here; the stored name is the argument passed
        /// to CreateFile.
        /// </summary>
        private static IFormFile Upload(byte[] content)
        {
            return new FormFile(new MemoryStream(content), 0, content.Length, "file", "x.txt");
        }

        /// <summary>
        /// The tuple holds the success flag, a message and the stored path relative to the root.
        /// </summary>
        private async Task<Tuple<bool, string, string>> Store()
        {
            _service.CreateDirectory("a/b", _config);
            return await _service.CreateFile("a/b", "x.txt", Upload(_content), _config);
        }

        /// <summary>
        /// Folder "a/b" maps to the nested directories a and b under Folders/RootPath.
        /// </summary>
        private string StoredPath => Path.Combine(_config.Folders, _config.RootPath, "a", "b", "x.txt");

        [Fact]
        public void CreateDirectory_MakesFolderUnderRoot()
        {
            Assert.Equal(Tuple.Create(true, ""), _service.CreateDirectory("a/b", _config));
            Assert.True(Directory.Exists(Path.GetDirectoryName(StoredPath)));
            // A second call for the same folder is reported as a failure, not as a silent success.
            Assert.Equal(Tuple.Create(false, "目錄已存在"), _service.CreateDirectory("a/b", _config));
        }

        [Fact]
        public async Task CreateFile_WritesUploadAndReturnsItsPath()
        {
            Assert.Equal(Tuple.Create(true, "上傳成功", "a/b/x.txt"), await Store());
            Assert.Equal(_content, File.ReadAllBytes(StoredPath));
        }

        [Fact]
        public async Task CreateFile_OfEmptyUpload_Fails()
        {
            _service.CreateDirectory("a/b", _config);

            // A zero-length upload yields a failure with an empty path and leaves no file behind.
            var result = await _service.CreateFile("a/b", "x.txt", Upload(Array.Empty<byte>()), _config);

            Assert.Equal(Tuple.Create(false, "上傳失敗", ""), result);
            Assert.False(File.Exists(StoredPath));
        }

        [Fact]
        public async Task CheckExist_IsTrueForStoredFile()
        {
            await Store();

            Assert.True(await _service.CheckExist("a/b", "x.txt", null!, _config));
        }

        [Fact]
        public async Task GetFile_ReturnsStoredBytes()
        {
            await Store();

            Assert.Equal(_content, await _service.GetFile("a/b", "x.txt", _config));
        }

        [Fact]
        public async Task Delete_RemovesStoredFile()
        {
            await Store();

            Assert.True(_service.Delete("a/b", "x.txt", _config));
            Assert.False(File.Exists(StoredPath));
        }

        [Fact]
        public async Task MissingFile_IsNotFoundReadOrDeleted()
        {
            _service.CreateDirectory("a/b", _config);

            Assert.False(await _service.CheckExist("a/b", "none.txt", null!, _config));
            // A missing file is reported by an empty array rather than an exception.
            Assert.Empty(await _service.GetFile("a/b", "none.txt", _config));
            Assert.False(_service.Delete("a/b", "none.txt", _config));
        }

        [Fact]
        public async Task ParentFolderSegments_StayInsideUploadRoot()
        {
            // The planted file sits in Folders, one level above RootPath. So "..", resolved from
            // the root "uploads", points straight at it.
            string outside = Path.Combine(_config.Folders, "x.txt");
            Directory.CreateDirectory(_config.Folders);
            File.WriteAllBytes(outside, _content);

            Assert.Equal(Tuple.Create(false, "非法的路徑"), _service.CreateDirectory("../outside", _config));
            Assert.False(Directory.Exists(Path.Combine(_config.Folders, "outside")));
            Assert.Equal(Tuple.Create(false, "非法的路徑", ""), await _service.CreateFile("..", "x.txt", Upload(Encoding.UTF8.GetBytes("new")), _config));
            Assert.False(await _service.CheckExist("..", "x.txt", null!, _config));
            Assert.Empty(await _service.GetFile("..", "x.txt", _config));
            Assert.False(_service.Delete("..", "x.txt", _config));
            // The unchanged bytes show that CreateFile with ".." did not overwrite the planted
            // file.
            Assert.Equal(_content, File.ReadAllBytes(outside));
        }

        [Fact]
        public async Task GetFile_OfIllegalFileName_ReadsNothing()
        {
            _service.CreateDirectory("a/b", _config);
            // The result is not checked; the point is that GetFile refuses a name containing a
            // space.
            await _service.CreateFile("a/b", "x y.txt", Upload(_content), _config);

            Assert.Empty(await _service.GetFile("a/b", "x y.txt", _config));
        }

        [Theory]
        [InlineData("report_1.txt", true)]
        [InlineData("report 1.txt", false)]
        [InlineData("..txt", false)]
        public void VerifyFileName_AcceptsOnlyPlainNames(string filename, bool valid)
        {
            // FileCheck takes folder, root and file name. "..txt" is refused along with names
            // containing spaces, while letters, digits and underscore pass.
            Assert.Equal(valid, new FileCheck("a", "root", filename).VerifyFileName().Item1);
        }

        [Fact]
        public async Task BaseReadText_ReadsStoredFile()
        {
            await Store();

            // Here the root argument is the absolute upload root, unlike the bare "root" used in
            // the name check.
            var fileCheck = new FileCheck("a/b", Path.Combine(_config.Folders, _config.RootPath), "x.txt");

            Assert.Equal("檔案內容 file content", fileCheck.BaseReadText());
        }
    }
}
