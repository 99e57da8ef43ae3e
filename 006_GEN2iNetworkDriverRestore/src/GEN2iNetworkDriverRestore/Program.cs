/*
 * Makes sure the program that holds a global mutex is stopped, asks the user to confirm, and then
 * runs the network driver fix. Main first calls WaitWhilePerceptionRunning, which repeats a
 * Retry/Cancel box for as long as IsPerceptionRunning returns true, and then calls
 * TellUserAboutDangers. Cancel from either one ends the program before any driver is touched.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Perception.Win32;

namespace GEN2iNetworkDriverRestore
{
	static class Program
	{
		const string MUTEX = "Global\\PerceptionRunning";
		static string strCaption = "GEN2i Network Driver Restore";

		static void Main(string[] args)
		{
			if (DialogResult.Cancel == WaitWhilePerceptionRunning())
			{
				return;
			}
			if (DialogResult.Cancel == TellUserAboutDangers())
			{
				return;
			}

			PostRestore.FixRealtekNetworkDriver.Run();
		}

		static DialogResult TellUserAboutDangers()
		{
			if (MessageBox.Show(string.Format("The network driver update will close all existing network connentions." +
				"{0}Close all applications to makes sure no data is lost during this driver update.{0}{0}Are you sure you want to continue?", Environment.NewLine),
				strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				return DialogResult.OK;
			}
			else
			{
				return DialogResult.Cancel;
			}
		}

		static DialogResult WaitWhilePerceptionRunning()
		{
			string strQuestionRunning = string.Format("Perception is currently running and is using the network connection.{0}{0}" +
								"Please stop Perception before running this tool.", Environment.NewLine);
			while (IsPerceptionRunning())
			{
				DialogResult res = MessageBox.Show(strQuestionRunning, strCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
				if (res == DialogResult.Cancel)
				{
					return res;
				}
			}
			return DialogResult.OK;
		}

		static bool IsPerceptionRunning()
		{
			Mutex mutex = null;
			bool  bRun  = false;
			try
			{
				bool bCreatedConsoleMutexInstead;
				// A createdNew value of false means another process created the mutex first, so it
				// counts as running. If creation throws, the catch tries to open the existing
				// mutex, waits zero time and releases it if acquired, then reports running
				// whatever the outcome.
				mutex = new Mutex(true, MUTEX, out bCreatedConsoleMutexInstead);
				bRun  = !bCreatedConsoleMutexInstead;
			}
			catch
			{
				try
				{
					mutex = Mutex.OpenExisting(MUTEX);
					if (mutex != null)
					{
						if (mutex.WaitOne(0))
						{
							mutex.ReleaseMutex();
						}
					}
				}
				catch
				{
				}
				bRun = true;
			}
			if (mutex != null)
			{
				mutex.Dispose();
			}

			return bRun;
		}
	}
}
