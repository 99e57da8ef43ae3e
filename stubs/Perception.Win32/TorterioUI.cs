// Stand-in for the program's UI library module "TorterioUI", which also hosts the security-key (dongle) library.
// The module is the native stand-in libtorterioUI.so beside this assembly (stubs/native/torterioUI.c: no key plugged in);
// the About box is a plain window.
using System;
using System.IO;
using System.Windows.Forms;

namespace Perception.Win32
{
	public static class TorterioUI
	{
		static IntPtr s_Module;

		/// <summary>The loaded module, or IntPtr.Zero where it can't be loaded.</summary>
		public static IntPtr TorterioUIPtr
		{
			get
			{
				if (s_Module == IntPtr.Zero)
				{
					string folder = Path.GetDirectoryName(typeof(TorterioUI).Assembly.Location);
					s_Module = Kernel32.LoadLibrary(Path.Combine(folder, "libtorterioUI.so"));
				}
				return s_Module;
			}
		}

		/// <summary>Shows the About box of the program for the given owner window.</summary>
		public static void torterioAboutDlg(IntPtr hWndOwner, string strUiGuid)
		{
			string name = Application.ProductName;
			string text = string.Format("{0}{1}Version {2}", name, Environment.NewLine, Application.ProductVersion);
			MessageBox.Show(Control.FromHandle(hWndOwner), text, "About " + name, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
