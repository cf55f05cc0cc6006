/*
 * Builds a service provider the way a host program does, through AddPelnoVexDI, but from in-memory
 * settings instead of a settings file.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.Extensions;
using System.Collections.Generic;

namespace PelnoVex.Tests
{
    /// <summary>
    /// 以宿主程式的方式由 AddPelnoVexDI 取得服務
    /// </summary>
    internal static class TestServices
    {
        public static ServiceProvider Build(Dictionary<string, string?>? settings = null)
        {
            settings ??= new Dictionary<string, string?>();
            // Key and IV are always set. This overwrites any values the caller gave and also
            // changes the caller's dictionary.
            settings["UserKeyInfo:Key"] = "0123456789abcdef0123456789abcdef";
            settings["UserKeyInfo:IV"] = "fedcba9876543210";
            IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            return new ServiceCollection().AddPelnoVexDI(configuration).BuildServiceProvider();
        }
    }
}
