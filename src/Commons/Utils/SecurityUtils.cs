using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Checks the Authenticode signatures of files
    /// </summary>
    public static class SecurityUtils
    {
        /// <summary>
        /// Checks that a file is signed by the expected signer
        /// </summary>
        /// <param name="file">The signed file</param>
        /// <param name="expected">SHA-512 hash in base64 of the signer's certificate</param>
        /// <returns>True only when the signer's certificate builds a valid chain and has the expected hash</returns>
        public static bool VerifyFileSignature(FileInfo file, string expected)
        {
            try
            {
                var signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(file.FullName));
                using (var chain = new X509Chain())
                using (var sha512 = SHA512.Create())
                {
                    return chain.Build(signer) && Convert.ToBase64String(sha512.ComputeHash(signer.RawData)) == expected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
