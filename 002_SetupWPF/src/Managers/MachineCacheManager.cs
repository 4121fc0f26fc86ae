/*
 * Clears the Windows icon cache by running ie4uinit.exe hidden, waiting for it to exit, and
 * returning true on success or logging a warning and returning false.
 */
using System;
using System.Diagnostics;
using SetupWPF.Base.Logging;

namespace SetupWPF.Managers
{
	public class MachineCacheManager
	{
		private static readonly ProcessStartInfo ProcessInfo = new ProcessStartInfo
		{
			FileName = @"C:\Windows\System32\ie4uinit.exe",
			Arguments = "-ClearIconCache",
			WindowStyle = ProcessWindowStyle.Hidden
		};

		public bool TryClearIconCache()
		{
			try
			{
				using Process process = new Process
				{
					StartInfo = ProcessInfo
				};

				process.Start();
				process.WaitForExit();

				// A nonzero exit code is thrown so it shares the catch block's logging and false
				// result.
				if (process.ExitCode != 0)
				{
					throw new Exception($"Process ie4uinit.exe close with {process.ExitCode} exit code");
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.LogWarn("Exception while try clear icon cache, message - " + ex.Message);
				return false;
			}
		}
	}
}
