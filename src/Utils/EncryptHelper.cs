/*
 * String extension that hashes the UTF-8 bytes with MD5 and returns the 32-character lowercase hex
 * digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    public static class EncryptHelper
    {
        public static string MD5Encrypt(this string text) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
    }
}
