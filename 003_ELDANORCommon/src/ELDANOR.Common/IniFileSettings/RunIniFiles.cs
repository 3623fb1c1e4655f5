/*
 * Holds a Type with its IniFile, an optional keep-running flag, an optional cancellation token and
 * two object arrays of arguments.
 */
using System;
using System.Threading;

namespace ELDANOR.Common.IniFileSettings
{
	public class RunIniFiles
	{
		public Type Class { get; set; }

		public IniFile IniFile { get; set; }
		public bool? KeepServiceRunning { get; set; }
		public CancellationToken? StoppingToken {  get; set; }

		public object[] ClassArguments { get; set; }
		public object[] RunArguments { get; set; }
	}
}
