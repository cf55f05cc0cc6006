namespace PelnoVex.KeyRelated.Interfaces
{
    /// <summary>
    /// AesEncrypt returns Base64. AesDecrypt expects that Base64 form, made with the same Key and
    /// IV.
    /// </summary>
    public interface ICodeProduceService
    {
        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="code"></param>
        public string AesEncrypt(string code);

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="code"></param>
        public string AesDecrypt(string code);

        /// <summary>
        /// 生成碼
        /// </summary>
        /// <param name="count">數量</param>
        /// <returns></returns>
        public string ProductCode(int count);
    }
}
