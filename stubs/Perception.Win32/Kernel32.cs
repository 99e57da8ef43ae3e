// Stand-in for kernel32's module functions: a module is a shared library opened by dlopen, and its exports are found by dlsym.
using System;
using System.Runtime.InteropServices;

namespace Perception.Win32
{
	public static class Kernel32
	{
		const int RTLD_NOW = 2;

		[DllImport("libdl.so.2")]
		static extern IntPtr dlopen(string fileName, int flags);

		[DllImport("libdl.so.2")]
		static extern IntPtr dlsym(IntPtr handle, string symbol);

		public static IntPtr LoadLibrary(string fileName)
		{
			return dlopen(fileName, RTLD_NOW);
		}

		public static IntPtr GetProcAddress(IntPtr hModule, string procName)
		{
			return hModule == IntPtr.Zero ? IntPtr.Zero : dlsym(hModule, procName);
		}
	}
}
