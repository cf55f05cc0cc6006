/*
 * Runs a console walk-through of the library. It loads settings from appsettings.json beside the
 * binary and builds the container through AddPelnoVexDI. It then stores the given file under the
 * configured upload root, zips that root, round-trips the stored path through AES encryption and
 * mails a numeric code to the given address. Every service comes from the same provider, and the
 * relative path returned by the upload feeds the encryption step.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.EmailServer.Models;
using PelnoVex.EmailServer.Services;
using PelnoVex.Extensions;
using PelnoVex.FileRelated.Configs;
using PelnoVex.FileRelated.Services;
using PelnoVex.KeyRelated.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PelnoVex.Example
{
    public class Program
    {
        /// <summary>
        /// 上傳檔案、壓縮上傳目錄、加解密路徑並寄出驗證碼
        /// </summary>
        public static async Task Main(string[] args)
        {
            // Both a file path and a recipient are required. With fewer arguments it prints usage
            // and exits before touching the file system.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: dotnet run --project example -- <file> <email address>");
                return;
            }

            IConfiguration configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            using var provider = new ServiceCollection().AddPelnoVexDI(configuration).BuildServiceProvider();
            // Get returns null when the FileUploadConfig section is absent, so the settings file
            // must contain it.
            var uploadConfig = configuration.GetSection("FileUploadConfig").Get<FileUploadConfig>()!;

            var fileUploadService = provider.GetRequiredService<FileUploadService>();
            // The result is ignored, so a later run where the folder already exists still goes on
            // to the upload.
            fileUploadService.CreateDirectory("example", uploadConfig);
            // The stream stays open until Main returns because the form file reads from it during
            // CreateFile.
            using var stream = File.OpenRead(args[0]);
            var formFile = new FormFile(stream, 0, stream.Length, "file", Path.GetFileName(args[0]));
            var stored = await fileUploadService.CreateFile("example", formFile.FileName, formFile, uploadConfig);
            Console.WriteLine($"stored: {stored.Item1} {stored.Item2} {stored.Item3}");

            string uploadRoot = Path.Combine(uploadConfig.Folders, uploadConfig.RootPath);
            // With Folders "data" and RootPath "uploads" this gives the full path of
            // data/uploads.zip, which sits beside the folder being packed rather than inside it.
            string zipFile = Path.GetFullPath(uploadRoot + ".zip");
            Console.WriteLine($"zipped: {provider.GetRequiredService<ZipService>().FastZip(uploadRoot, zipFile)} {zipFile}");

            var codeService = provider.GetRequiredService<ICodeProduceService>();
            // Item3 is the stored path relative to the root, such as "example/name.txt".
            string cipher = codeService.AesEncrypt(stored.Item3);
            Console.WriteLine($"encrypted: {cipher}");
            Console.WriteLine($"decrypted: {codeService.AesDecrypt(cipher)}");

            // The code is both mailed and printed, so a run can be checked against the inbox.
            string code = codeService.ProductCode(6);
            var request = new EmailSendRequest("驗證碼", $"<p>您的驗證碼為 <b>{code}</b></p>");
            request.EmailTo.Add(args[1]);
            provider.GetRequiredService<EmailService>().SendEmail(request);
            Console.WriteLine($"mailed code {code} to {args[1]}");
        }
    }
}
