/*
 * Declares a command-line parsing contract and a flags enum whose values combine bitwise.
 */
namespace ConfigurationManager
{
    using System;

    internal interface IRemotableIPC
    {
        void ParseCommandLine(string[] Args);
    }

    [Flags]
    internal enum ParameterType
    {
        None = 0,
        FileName = 0x0001,
        Parameter = 0x0002
    }
}
