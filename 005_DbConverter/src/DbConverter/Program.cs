/*
 * Entry point that reads up to six argument values from the command line and passes them to
 * StartConvert. An assembly resolver is installed only while that object is constructed.
 */
using System; 
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace DbConverter
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            String parameters = String.Join(" ", args);
            int startindex = -1;
            int stopindex = -1;
            String[] splitargs = new String[6];
            // For args "a=one" and "valb=two" the joined text is "a=one valb=two". Slot 0 takes
            // "one " between the first "=" and "val" and drops the trailing space; slot 1 takes
            // "two" up to the end. Slots that are not filled stay null.
            for (int i = 0; i < args.Length && i < splitargs.Length; i++)
            {
                startindex = parameters.IndexOf("=", startindex + 1);
                stopindex = parameters.IndexOf("val", startindex + 1);
                splitargs[i] = parameters.Substring(startindex + 1, (stopindex.Equals(-1) ? parameters.Length : stopindex) - startindex - 1);
                if (!stopindex.Equals(-1) && splitargs[i].Length > 1)
                    splitargs[i] = splitargs[i].Remove(splitargs[i].Length - 1);
            }

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            new convert.StartConvert(splitargs[0], splitargs[1], splitargs[2], splitargs[3],
                splitargs[4], splitargs[5]);
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Looks for a fixed library file one folder above the executable's folder and loads it
            // when present.
            var path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"../Perception.Win32.dll");
            if (File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }
            return args.RequestingAssembly;
        }
    }
}
