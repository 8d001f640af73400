/*
 * Static helpers for recursive folder work. CopyDirectory copies a whole tree, overwriting
 * existing files, and MapDirectory appends every file path below a folder to the shared
 * DirectoryContent list, so callers run ResetMap before each scan.
 */
using System.IO;
using System.Collections;

namespace Logic
{
	public class FileSystem
	{
		/// <summary>
		/// Shared by every caller; holds full file paths only, never folder paths.
		/// </summary>
		public static ArrayList DirectoryContent = new ArrayList();

		public static void CopyDirectory (string Src, string Dst)
		{ 
			if(Dst[Dst.Length - 1] != Path.DirectorySeparatorChar) 
			Dst += Path.DirectorySeparatorChar;
			if(!Directory.Exists(Dst)) Directory.CreateDirectory(Dst);
			string[] fileList = Directory.GetFileSystemEntries(Src);
			foreach(string file in fileList) 
			if(Directory.Exists(file))
			CopyDirectory(file, Dst + Path.GetFileName(file));
				else
				File.Copy(file, Dst + Path.GetFileName(file), true);
		}

		public static void ResetMap()
		{
			DirectoryContent = new ArrayList();
		}

		public static void MapDirectory(string dir)
		{
			string[] fileList = Directory.GetFileSystemEntries(dir);
			foreach(string file in fileList)
				if(Directory.Exists(file))
					MapDirectory(file);
				else
					DirectoryContent.Add(file);
		}
	}
}
