/*
 * AES key and IV text bound from "UserKeyInfo"; their UTF-8 bytes are used directly as key and IV.
 */
namespace PelnoVex.KeyRelated.Configs
{
    public class KeyInfo
    {
        public string Key { get; set; }
        public string IV { get; set; }
    }
}
