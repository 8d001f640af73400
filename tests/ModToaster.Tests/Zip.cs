using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ModToaster.Tests
{
	/// <summary>Makes zip files for the tests: pairs of entry name and text.</summary>
	public static class Zip
	{
		public static string Make(string path, params string[] entriesAndTexts)
		{
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
			{
				for (int i = 0; i < entriesAndTexts.Length; i += 2)
				{
					zip.PutNextEntry(new ZipEntry(entriesAndTexts[i]));
					byte[] data = System.Text.Encoding.ASCII.GetBytes(entriesAndTexts[i + 1]);
					zip.Write(data, 0, data.Length);
				}
			}
			return path;
		}
	}
}
