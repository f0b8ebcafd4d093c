/*
 * Writes memory statistics into text files in the app's persistent data folder, each file named
 * after the current content. Unity rows combine Profiler totals with per-type sums from a
 * Resources scan, and are also added into static running totals. WriteUnityMemoryAveragesToFile
 * later divides those totals by the number of rows. Android rows come from running adb's meminfo
 * dump and picking fixed fields from it. A single lazily created instance is reached through
 * Instance.
 */
using UnityEngine;
using System.IO;
using System.Diagnostics;
using JALVEDOR.GameContext;

namespace JALVEDOR.Util {
public class ProfilerTests {

	/// <summary>
	/// Both writers are reopened in append mode on every call and closed before the call returns.
	/// </summary>
	public static StreamWriter android_file_writer;
	public static StreamWriter unity_file_writer;

	/// <summary>
	/// Label written in the first column of each Android row; each write sets it from its caller.
	/// </summary>
	private static int android_frameCounter = 1;

	/// <summary>
	/// Number of Unity rows already added into the totals; it is the divisor for the averages.
	/// </summary>
	private static int total_unity_write_cycles=0;
	private static int unity_frameCounter = 1;

	/// <summary>
	/// Per-type scratch results in MB, reset and refilled on every Unity stats write.
	/// </summary>
	private int textureTotalRuntimeMemoryUsed_MB;
	private int meshTotalRuntimeMemoryUsed_MB;
	private int audioTotalRuntimeMemoryUsed_MB;
	private int animationTotalRuntimeMemoryUsed_MB;
	private int materialsTotalRuntimeMemoryUsed_MB;

	private static string ADB = "/Users/devuser/Documents/adt-bundle-mac-x86_64-20140702/sdk/platform-tools/adb";


	/// <summary>
	/// Private, so the only way to get an object is through Instance.
	/// </summary>
	private ProfilerTests() {

	}

	/// <summary>
	/// Running sums in MB across every Unity row written since the app started.
	/// </summary>
	private static int MonoHeapSize_MB_total=0;
	private static int MonoUsedSize_MB_total=0;
	private static int TotalAllocated_MB__total=0;
	private static int TotalReserved_MB_total=0;

	private static int RuntimeMemorySize_MB_Textures_total=0;
	private static int RuntimeMemorySize_MB_Meshes_total=0;
	private static int RuntimeMemorySize_MB_AudioClips_total=0;
	private static int RuntimeMemorySize_MB_AnimationClips_total=0;
	private static int RuntimeMemorySize_MB_Materials_total=0;

	public void WriteUnityMemoryStatsToFile()
	{
		string filePath=Application.persistentDataPath+"/"+GameContextManager.Instance.GetCurrentContentName();
		filePath=filePath+"_memoryStats.txt";

		// When the file is missing, this call only creates it with the header row and writes no
		// data, so stats rows begin with the second call.
		if (!File.Exists(filePath))
		{
			unity_file_writer= new StreamWriter(filePath, true);
			unity_file_writer.WriteLine("[['FRAME', 'MonoHeapSize_MB', 'MonoUsedSize_MB', 'TotalAllocated_MB', 'TotalReserved_MB', 'RuntimeMemorySize_MB_Textures', 'RuntimeMemorySize_MB_Meshes', 'RuntimeMemorySize_MB_AudioClips', 'RuntimeMemorySize_MB_AnimationClips', 'RuntimeMemorySize_MB_Materials'],");
			unity_file_writer.Close();
		} else {
			
			unity_file_writer= new StreamWriter(filePath, true);
			internal_WriteUnityMemoryStatsToFile();
			unity_file_writer.Close();
		}
	}


	public void WriteAndroidMemoryStatsToFile(int frame)
	{	
		string filePath=Application.persistentDataPath+"/"+GameContextManager.Instance.GetCurrentContentName();
		
		android_frameCounter = frame;

		filePath=filePath+"_androidRAMstats.txt";

		// Unlike the Unity stats, the first call here writes both the header and a data row.
		if (!File.Exists(filePath))
		{	
			android_file_writer= new StreamWriter(filePath, true);
			android_file_writer.WriteLine("[['Frame', 'Total_PSS_RAM_USAGE', 'Heap_Size', 'Heap_Alloc', 'Heap_Free'],");

			internal_WriteAndroidMemoryStatsToFile();

			android_file_writer.Close();
		} else {

			android_file_writer= new StreamWriter(filePath, true);
			internal_WriteAndroidMemoryStatsToFile();
			android_file_writer.Close();
		}
	}

	/// <summary>
	/// Resets the Android frame label and the Unity row count; unity_frameCounter and the summed
	/// totals keep their values.
	/// </summary>
	public void ResetAndroidFrameCounter()
	{
		android_frameCounter = 1;
		total_unity_write_cycles = 0;
	}


	public void WriteUnityMemoryAveragesToFile()
	{


		string filePath = Application.persistentDataPath + "/" + GameContextManager.Instance.GetCurrentContentName();
		filePath = filePath + ".averageUnityMemoryFromBuild";

		// A header is added only for a new file, and the call then falls through so every call
		// appends one averages row.
		if (!File.Exists(filePath))
		{
			unity_file_writer = new StreamWriter(filePath, true);
			unity_file_writer.WriteLine("Revision MonoHeapSize_MB MonoUsedSize_MB TotalAllocated_MB TotalReserved_MB RuntimeMemorySize_MB_Textures RuntimeMemorySize_MB_Meshes RuntimeMemorySize_MB_AudioClips RuntimeMemorySize_MB_AnimationClips RuntimeMemorySize_MB_Materials "); //added an additional space after RuntimeMemorySize_MB_Materials for ease of string parsing
			unity_file_writer.Close();
		}

		string build_revision = "PLACEHOLDER_BUILDNAME";

		unity_file_writer=new StreamWriter(filePath, true);
		// Each column is integer division of a total by the row count, so totals of 250 over 3
		// rows give 83. With zero rows, the division throws.
		unity_file_writer.WriteLine("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9}",
			                            build_revision, 
			                            (MonoHeapSize_MB_total/total_unity_write_cycles).ToString(), 
			                            (MonoUsedSize_MB_total/total_unity_write_cycles).ToString(), 
			                            (TotalAllocated_MB__total/total_unity_write_cycles).ToString(), 
			                            (TotalReserved_MB_total/total_unity_write_cycles).ToString(), 
			                            (RuntimeMemorySize_MB_Textures_total/total_unity_write_cycles).ToString(), 
			                            (RuntimeMemorySize_MB_Meshes_total/total_unity_write_cycles).ToString(), 
			                            (RuntimeMemorySize_MB_AudioClips_total/total_unity_write_cycles).ToString(), 
			                            (RuntimeMemorySize_MB_AnimationClips_total/total_unity_write_cycles).ToString(), 
			                            (RuntimeMemorySize_MB_Materials_total/total_unity_write_cycles).ToString());
		
		unity_file_writer.Close();
	}

	private void internal_WriteUnityMemoryAveragesToFile()
	{

	}
	private void internal_WriteAndroidMemoryStatsToFile()
	{
		Process p = new Process();
		    p.EnableRaisingEvents = false;
		    p.StartInfo.FileName = ADB;
	        // Runs adb with the meminfo query as a child process and captures its standard output.
	        p.StartInfo.Arguments = "shell dumpsys meminfo com.jalvedor.android.clashofgangs_en";
	        p.StartInfo.UseShellExecute = false;
	        p.StartInfo.RedirectStandardOutput = true;
	        p.Start();

		// Reads the whole output before WaitForExit, so the child cannot stall on a full output
		// pipe.
		string output = p.StandardOutput.ReadToEnd();
		
		// On empty output, or when the target process is absent, a message is printed and no row
		// is written.
		if (output == string.Empty)
		{
			System.Console.WriteLine("ProfilerTests Error: no meminfo data received.  Check if device is connected");
			return;
		}
		if (output.Contains("No process found")){
			System.Console.WriteLine("ProfilerTests Error: no process found.  Check if game is running");
			return;
		}

		string[] testOutput = output.Split( new string[] { System.Environment.NewLine }, System.StringSplitOptions.None );
		string data = testOutput[21];
		// Splitting on single spaces keeps empty entries, so indices 11, 29, 32 and 37 count
		// tokens including the blanks between padded columns.
		string[] data_array = data.Split(' ');

		System.Console.WriteLine((object)data_array);

		// The frame value is written quoted, and the four memory fields are written as raw tokens.
		android_file_writer.WriteLine("['{0}', {1}, {2}, {3}, {4}],", android_frameCounter, data_array[11], data_array[29], data_array[32], data_array[37]);
		
		p.WaitForExit();
	}

	void internal_WriteUnityMemoryStatsToFile()
	{
	
		textureTotalRuntimeMemoryUsed_MB=0;
		// FindObjectsOfTypeAll also returns loaded objects that are not in the scene, so the sum
		// covers all loaded textures.
		Object[] textureCollectedObjs = Resources.FindObjectsOfTypeAll(typeof(Texture));
		foreach (Texture tex in textureCollectedObjs)
		{
			int textureMemUsageInBytes = Profiler.GetRuntimeMemorySize(tex);
			textureTotalRuntimeMemoryUsed_MB=textureTotalRuntimeMemoryUsed_MB + textureMemUsageInBytes;
		}
		// Converting once after summing keeps small objects in the total: three 614,400-byte
		// textures total 1,843,200 bytes, which is 1 MB, whereas converting each one would give 0.
		textureTotalRuntimeMemoryUsed_MB=ConvertByteToMegabyte(textureTotalRuntimeMemoryUsed_MB);
		
		meshTotalRuntimeMemoryUsed_MB=0;
		Object[] meshCollectedObjs = Resources.FindObjectsOfTypeAll(typeof(Mesh));
		foreach (Mesh mesh in meshCollectedObjs)
		{
			int meshMemUsageInBytes = Profiler.GetRuntimeMemorySize(mesh);
			meshTotalRuntimeMemoryUsed_MB=meshTotalRuntimeMemoryUsed_MB + meshMemUsageInBytes;
		}
		meshTotalRuntimeMemoryUsed_MB=ConvertByteToMegabyte(meshTotalRuntimeMemoryUsed_MB);
		
		audioTotalRuntimeMemoryUsed_MB = 0;
		Object[] audioCollectedObjs = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		foreach (AudioClip audioClip in audioCollectedObjs)
		{
			int audioClipInBytes = Profiler.GetRuntimeMemorySize(audioClip);
			audioTotalRuntimeMemoryUsed_MB=audioTotalRuntimeMemoryUsed_MB + audioClipInBytes;
		}
		audioTotalRuntimeMemoryUsed_MB=ConvertByteToMegabyte(audioTotalRuntimeMemoryUsed_MB);
		
		animationTotalRuntimeMemoryUsed_MB = 0;
		Object[] animationCollectedObjs = Resources.FindObjectsOfTypeAll(typeof(AnimationClip));
		foreach (AnimationClip animationClip in animationCollectedObjs)
		{
			int animationClipInBytes = Profiler.GetRuntimeMemorySize(animationClip);
			animationTotalRuntimeMemoryUsed_MB=animationTotalRuntimeMemoryUsed_MB + animationClipInBytes;
		}
		animationTotalRuntimeMemoryUsed_MB=ConvertByteToMegabyte(animationTotalRuntimeMemoryUsed_MB);
		
		materialsTotalRuntimeMemoryUsed_MB = 0;
		Object[] materialsCollectedObjs = Resources.FindObjectsOfTypeAll(typeof(Material));
		foreach (Material material in materialsCollectedObjs)
		{
			int materialInBytes = Profiler.GetRuntimeMemorySize(material);
			materialsTotalRuntimeMemoryUsed_MB=materialsTotalRuntimeMemoryUsed_MB + materialInBytes;
		}
		
		materialsTotalRuntimeMemoryUsed_MB=ConvertByteToMegabyte(materialsTotalRuntimeMemoryUsed_MB);
		
		
		// Columns follow the header: frame, Mono heap, Mono used, total allocated, total reserved,
		// then the five per-type sums. Convert.ToInt32 throws OverflowException on a Profiler
		// value above int.MaxValue.
		unity_file_writer.WriteLine("[{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}],",unity_frameCounter,ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetMonoHeapSize())), ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetMonoUsedSize())), ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetTotalAllocatedMemory())), ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetTotalReservedMemory())), textureTotalRuntimeMemoryUsed_MB, meshTotalRuntimeMemoryUsed_MB, audioTotalRuntimeMemoryUsed_MB, animationTotalRuntimeMemoryUsed_MB, materialsTotalRuntimeMemoryUsed_MB);
		unity_frameCounter++;

		// Profiler is queried again here, so these sums can differ slightly from the values just
		// written in the row.
		MonoHeapSize_MB_total += ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetMonoHeapSize()));
		MonoUsedSize_MB_total += ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetMonoUsedSize()));
		TotalAllocated_MB__total += ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetTotalAllocatedMemory()));
		TotalReserved_MB_total += ConvertByteToMegabyte(System.Convert.ToInt32(Profiler.GetTotalReservedMemory()));
		RuntimeMemorySize_MB_Textures_total += textureTotalRuntimeMemoryUsed_MB;
		RuntimeMemorySize_MB_Meshes_total += meshTotalRuntimeMemoryUsed_MB;
		RuntimeMemorySize_MB_AudioClips_total += audioTotalRuntimeMemoryUsed_MB;
		RuntimeMemorySize_MB_AnimationClips_total += animationTotalRuntimeMemoryUsed_MB;
		RuntimeMemorySize_MB_Materials_total += materialsTotalRuntimeMemoryUsed_MB;

		// This count is what the averages divide by.
		total_unity_write_cycles++;
	}

	private int ConvertByteToMegabyte(int Byte)
	{
		
		int MBowSize = 0;
		// Integer division truncates: 1,572,864 bytes gives 1, not 1.5.
		MBowSize = (Byte / 1048576); // 1048576 bytes = 1 Mb
		return MBowSize;

	}

	private static ProfilerTests profilerTestsInstance;

	public static ProfilerTests Instance {
		get {
			// Created on first access and reused from then on.
			if (profilerTestsInstance==null)
			{
				profilerTestsInstance=new ProfilerTests();
			}
			return profilerTestsInstance;
		}
	}

}
}
