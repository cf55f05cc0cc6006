/*
 * Checks that AddPelnoVexDI binds the MailConfig section into MailConfig and binds the UserKeyInfo
 * values supplied by TestServices into KeyInfo. It also checks that the code, file, mail and zip
 * services are registered. The settings are all given as strings, so the test also covers their
 * conversion to number and boolean.
 */
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.EmailServer.Configs;
using PelnoVex.EmailServer.Services;
using PelnoVex.FileRelated.Services;
using PelnoVex.KeyRelated.Configs;
using PelnoVex.KeyRelated.Interfaces;
using PelnoVex.KeyRelated.Services;
using System.Collections.Generic;
using Xunit;

namespace PelnoVex.Tests
{
    public class ServiceCollectionsTests
    {
        [Fact]
        public void AddPelnoVexDI_BindsSettingsAndRegistersServices()
        {
            var provider = TestServices.Build(new Dictionary<string, string?>
            {
                ["MailConfig:MailServer"] = "smtp.example.org",
                ["MailConfig:MailPort"] = "2525",
                ["MailConfig:MailFrom"] = "noreply@example.org",
                ["MailConfig:MailFromDisplay"] = "PelnoVex",
                ["MailConfig:EnableSsl"] = "true"
            });

            var mailConfig = provider.GetRequiredService<MailConfig>();
            Assert.Equal("smtp.example.org", mailConfig.MailServer);
            // The string "2525" is bound to an int port, and "true" below is bound to a bool.
            Assert.Equal(2525, mailConfig.MailPort);
            Assert.Equal("noreply@example.org", mailConfig.MailFrom);
            Assert.Equal("PelnoVex", mailConfig.MailFromDisplay);
            Assert.True(mailConfig.EnableSsl);
            var keyInfo = provider.GetRequiredService<KeyInfo>();
            // These values come from TestServices, which always sets them, not from the dictionary
            // above.
            Assert.Equal("0123456789abcdef0123456789abcdef", keyInfo.Key);
            Assert.Equal("fedcba9876543210", keyInfo.IV);
            // The interface resolves to UserkeyProduceService itself, not to some other
            // implementation.
            Assert.IsType<UserkeyProduceService>(provider.GetRequiredService<ICodeProduceService>());
            // GetService returns null for unregistered types, so a non-null result shows each
            // service is registered.
            Assert.NotNull(provider.GetService<FileUploadService>());
            Assert.NotNull(provider.GetService<EmailService>());
            Assert.NotNull(provider.GetService<ZipService>());
        }
    }
}
