using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Utility class to get CPU information</summary>
public static class CPUInfo
{
	public class InfoData
	{
		public int CPUCount;
		public long CPUFreqHz;
	}



	private static InfoData info;

	/// <summary>Get info data, filled with values</summary>
	/// <remarks>
	/// This is a Lazy get, to get the values, it will look up on platform/device specific methods then
	/// resort to the Unity's SystemInfo class
	/// </remarks>
	public static InfoData Info
	{
		get
		{
			// Built once and cached for the life of the process; later calls return the same
			// instance.
			if( info == null )
			{
				info = new InfoData();
				// Count is filled before frequency on purpose: the Android frequency reader loops
				// over info.CPUCount, so swapping these two calls would leave it reading zero
				// cores.
				Utils.SequencedTrials( info, GetCPUCountAndroidSpecific, GetCPUCountUnity );
				Utils.SequencedTrials( info, GetCPUFreqAndroidSpecific, GetCPUFreqUnity );
			}
			return info;
		}
	}

	/// <summary>Forces the lazy initialization of Info</summary>
	public static void PrintCPUInfo()
	{
		// Reading the property is enough to run both probe chains; the value itself is discarded.
		var tmp = Info;
	}

	/// <summary>Android specific method for getting CPU core count in sys dev folder.</summary>
	/// <param name="info">InfoData to fill</param>
	/// <returns>true if got data, false otherwise</returns>
	static bool GetCPUCountAndroidSpecific( InfoData info )
	{
		string[] allFiles = Directory.GetDirectories( "/sys/devices/system/cpu" ).Select( x => Path.GetFileNameWithoutExtension( x ) ).ToArray();
		// The listing also holds names like "cpufreq" and "cpuidle", so only names whose tail
		// after "cpu" parses as an integer are counted, e.g. "cpu0".."cpu7" gives 8.
		string[] cpuFiles = allFiles.Where( x => x.ToLower().StartsWith( "cpu" ) ).ToArray();
		int cpuCount = 0;
		for( int i = 0; i < cpuFiles.Length; ++i )
		{
			string cpuFile = cpuFiles[i];
			if( cpuFile.Length > 3 )
			{
				string numberPart = cpuFile.Substring( 3 );
				int cpuNumber;
				if( int.TryParse( numberPart, out cpuNumber ) )
				{
					++cpuCount;
				}
			}
		}
		info.CPUCount = cpuCount;

		// Zero counted cores reports failure so the Unity fallback gets a chance to fill the
		// count.
		if( info.CPUCount > 0 )
		{
			return true;
		}
		return false;
	}

	/// <summary>Unity generic method for getting CPU core count. (This is not accurate because android API cannot get CPU core count directly)</summary>
	/// <param name="info">InfoData to fill</param>
	/// <returns>true always</returns>
	static bool GetCPUCountUnity( InfoData info )
	{
		info.CPUCount = SystemInfo.processorCount;

		return true;
	}

	/// <summary>Android specific method for getting CPU frequency in sys dev folder.</summary>
	/// <param name="info">InfoData to fill</param>
	/// <returns>true if got data, false otherwise</returns>
	static bool GetCPUFreqAndroidSpecific( InfoData info )
	{
		int freq = 0;
		for( int i = 0; i < info.CPUCount; i++ )
		{
			string cpuInfoFilePath = string.Format( "/sys/devices/system/cpu/cpu{0}/cpufreq/cpuinfo_max_freq", i );
			// The file holds the maximum clock in kHz; the highest value across all cores is kept,
			// so 1804800 becomes 1804800000 Hz.
			string cpuInfoClockSpeed = File.ReadAllText( cpuInfoFilePath ).Trim();
			int coreFreqKHz;
			if( int.TryParse( cpuInfoClockSpeed, out coreFreqKHz ) )
			{
				freq = Mathf.Max( freq, coreFreqKHz );
			}
		}
		// Multiplying by a long avoids int overflow once kHz becomes Hz.
		info.CPUFreqHz = freq * 1000L;

		return true;
	}

	/// <summary>Unity generic method for getting CPU frequency. (This is not accurate because android API cannot get CPU frequency directly)</summary>
	/// <param name="info">InfoData to fill</param>
	/// <returns>true always</returns>
	static bool GetCPUFreqUnity( InfoData info )
	{
		// SystemInfo reports MHz, so 2000 becomes 2000000000 Hz.
		info.CPUFreqHz = SystemInfo.processorFrequency * 1000000L;

		return true;
	}
}
