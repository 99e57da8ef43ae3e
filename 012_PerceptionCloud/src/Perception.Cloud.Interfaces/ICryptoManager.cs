namespace Perception.Cloud.Interfaces
{
    using System.Security.Cryptography;

    /// <summary>
    /// Encrypts the files of a report and the key they are encrypted with
    /// </summary>
    public interface ICryptoManager
    {
        /// <summary>
        /// Creates a fresh symmetric key (and IV) for encrypting files
        /// </summary>
        /// <returns></returns>
        SymmetricAlgorithm GenerateFileEncryptionKey();

        /// <summary>
        /// Encrypts the input file into the output file with the key
        /// </summary>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        /// <param name="key"></param>
        /// <returns>true if okay, false if error</returns>
        bool EncryptFile(string inputFile, string outputFile, SymmetricAlgorithm key);

        /// <summary>
        /// Encrypts bytes so that only the receiver of the report can read them
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        byte[] EncryptBytes(byte[] data);
    }
}
