/*
 * Declares a single-method contract for loading one file given its name.
 */
namespace ConfigurationManager
{
    internal interface IOfflineFileLoader
    {
        void LoadFile(string FileName);
    }
}
