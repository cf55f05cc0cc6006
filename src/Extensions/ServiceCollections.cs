/*
 * Registers this library's services. It binds the "MailConfig" and "UserKeyInfo" configuration
 * sections into settings objects registered as singletons, then adds the encryption, upload, zip
 * and mail services as scoped.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.EmailServer.Configs;
using PelnoVex.EmailServer.Services;
using PelnoVex.KeyRelated.Configs;
using PelnoVex.KeyRelated.Interfaces;
using PelnoVex.FileRelated.Services;
using PelnoVex.KeyRelated.Services;

namespace PelnoVex.Extensions
{
    public static class ServiceCollections
    {
        public static IServiceCollection AddPelnoVexDI(this IServiceCollection Services, IConfiguration Configuration)
        {
            MailConfig? mailconfig = new MailConfig();
            // Bind copies only matching keys, so a missing section leaves every property at its
            // default. In that case SendEmail returns without sending.
            Configuration.Bind("MailConfig", mailconfig);
            Services.AddSingleton(mailconfig);


            KeyInfo? keyInfo = new KeyInfo();
            Configuration.Bind("UserKeyInfo", keyInfo);
            Services.AddSingleton(keyInfo);


            Services.AddScoped<ICodeProduceService, UserkeyProduceService>();
            Services.AddScoped<FileUploadService>();
            Services.AddScoped<ZipService>();
            Services.AddScoped<EmailService>();
            
            return Services;
        }
    }
}
