namespace Perception.Cloud
{
    using SELDAVIKReporting;
    using System;
    using System.IO;
    using Perception.Cloud.Interfaces;
    using System.Security.Cryptography;

    /// <summary>
    /// Crypto manager that encrypts files with AES and the AES key and IV with the RSA public key of the report's receiver
    /// </summary>
    public class SELDAVIKAesCryptoManager : ICryptoManager
    {
        private string publicKeyXml;

        /// <summary>
        /// Creates the crypto manager
        /// </summary>
        /// <param name="publicKeyXml">the receiver's RSA public key, in XML form</param>
        public SELDAVIKAesCryptoManager(string publicKeyXml)
        {
            this.publicKeyXml = publicKeyXml;
        }

        /// <summary>
        /// Creates a fresh AES key and IV
        /// </summary>
        /// <returns></returns>
        public SymmetricAlgorithm GenerateFileEncryptionKey()
        {
            return Aes.Create();
        }

        /// <summary>
        /// Encrypts the input file into the output file with the AES key
        /// </summary>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        /// <param name="key"></param>
        /// <returns>true if okay, false if error</returns>
        public bool EncryptFile(string inputFile, string outputFile, SymmetricAlgorithm key)
        {
            try
            {
                using (FileStream input = File.OpenRead(inputFile))
                using (FileStream output = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                using (ICryptoTransform encryptor = key.CreateEncryptor())
                using (CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                {
                    input.CopyTo(cryptoStream);
                }
            }
            catch (Exception e)
            {
                SELDAVIKLogger.Instance.LogError($"Error encrypting file '{inputFile}': {e.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encrypts bytes with the RSA public key (OAEP padding)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] EncryptBytes(byte[] data)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                return rsa.Encrypt(data, true);
            }
        }
    }
}
