/*
 * Checks the AES round trip and the code generation of ICodeProduceService, using the fixed key
 * and IV that TestServices injects.
 */
using Microsoft.Extensions.DependencyInjection;
using PelnoVex.KeyRelated.Interfaces;
using System;
using Xunit;

namespace PelnoVex.Tests
{
    public class KeyTests
    {
        private readonly ICodeProduceService _service = TestServices.Build().GetRequiredService<ICodeProduceService>();

        [Fact]
        public void AesEncrypt_ThenAesDecrypt_GivesTextBack()
        {
            string text = "驗證碼 Zürich 123";

            string cipher = _service.AesEncrypt(text);

            Assert.NotEqual(text, cipher);
            // The cipher text must be valid, non-empty Base64.
            Assert.NotEmpty(Convert.FromBase64String(cipher));
            Assert.Equal(text, _service.AesDecrypt(cipher));
        }

        [Fact]
        public void AesDecrypt_OfTextThatIsNotBase64_Throws()
        {
            // Assert.Throws matches the exact type, so decryption failures surface as a plain
            // Exception carrying the decryption-error prefix.
            Exception error = Assert.Throws<Exception>(() => _service.AesDecrypt("not base64!"));

            Assert.StartsWith("解密出錯:", error.Message);
        }

        [Fact]
        public void ProductCode_GivesDigitsOfTheCount()
        {
            // The anchors require exactly six digits, with nothing before or after.
            Assert.Matches("^[0-9]{6}$", _service.ProductCode(6));
        }
    }
}
