/*
 * Round-trips a small folder tree through ZipService, with and without a password. Each test
 * instance works in its own temp folder, which Dispose deletes. ZipSource builds source/sub/a.txt,
 * zips it to source.zip beside the source folder and asserts that FastZip succeeded. The tests
 * then extract to a target folder and compare the content.
 */
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.FileRelated.Services;
using System;
using System.IO;
using Xunit;

namespace PelnoVex.Tests
{
    public class ZipTests : IDisposable
    {
        private readonly ZipService _service = TestServices.Build().GetRequiredService<ZipService>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pelnovex-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Delete throws on a missing folder, so every test must create _folder first, either
            // through ZipSource or directly.
            Directory.Delete(_folder, true);
        }

        private string ZipSource(string password)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "source", "sub"));
            File.WriteAllText(Path.Combine(_folder, "source", "sub", "a.txt"), "壓縮內容");
            string zipFile = Path.Combine(_folder, "source.zip");
            Assert.True(_service.FastZip(Path.Combine(_folder, "source"), zipFile, password));
            return zipFile;
        }

        [Theory]
        [InlineData("secret")]
        [InlineData("")]
        public void FastZip_ThenFastUnZip_GivesSameFiles(string password)
        {
            string zipFile = ZipSource(password);

            Assert.True(_service.FastUnZip(zipFile, Path.Combine(_folder, "target"), password));
            // Extraction recreates the sub folder below the target.
            Assert.Equal("壓縮內容", File.ReadAllText(Path.Combine(_folder, "target", "sub", "a.txt")));
        }

        [Fact]
        public void FastUnZip_WithoutPassword_CannotOpenProtectedArchive()
        {
            string zipFile = ZipSource("secret");

            // Opening a protected archive without the password throws rather than returning false.
            Assert.ThrowsAny<Exception>(() => _service.FastUnZip(zipFile, Path.Combine(_folder, "target")));
        }

        [Fact]
        public void FastUnZip_OfMissingArchive_ReturnsFalse()
        {
            Directory.CreateDirectory(_folder);

            // A missing archive returns false instead of throwing.
            Assert.False(_service.FastUnZip(Path.Combine(_folder, "none.zip"), Path.Combine(_folder, "target")));
        }
    }
}
