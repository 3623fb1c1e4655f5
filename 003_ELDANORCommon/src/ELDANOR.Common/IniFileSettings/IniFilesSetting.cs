using System.Collections.Generic;

namespace ELDANOR.Common.IniFileSettings
{
	/// <summary>
	/// This class is used for the XmlSerializer and it MUST represent this format:
	/// <IniFiles>
	///	  <IniFile>
	///	    <Name>UNILogin Sync && Mail</Name>
	///	    <FileName>UNILoginSyncAndMail.ini</FileName>
	///	    <Description>ELDANOR.UNILogin.Sync.SyncAndEMAIL</Description>
	///	    <WebSiteName>OnlyStuTea</WebSiteName>
	///	    <GuardianWebSiteName>ElevEldanorWS</GuardianWebSiteName>
	///	  </IniFile>
	/// </IniFiles>
	/// </summary>
	public class IniFilesSetting
	{
		public List<IniFile> IniFiles { get; set; } = new List<IniFile>();
		public List<Concurrency> Concurrency { get; set; } = new List<Concurrency>();
	}

	public class IniFile
	{
		public string Name { get; set; } = "";
		public string FileName { get; set; } = "";
		public string Description { get; set; } = "";
		public string WebSiteName { get; set; } = "";
		public string GuardianWebSiteName { get; set; } = "";
	}

	public class Concurrency
	{
		public string ProgramName { get; set; } = "";
		public int MaxConcurrency { get; set; } = 2;
	}
}
