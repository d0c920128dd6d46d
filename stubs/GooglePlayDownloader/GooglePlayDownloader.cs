// Stand-in for the Google Play expansion-file (OBB) downloader (a store service, not available here):
// the expansion folder is "obb" in the data folder; FetchOBB puts a small placeholder main file there.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		string path = Application.persistentDataPath + "/obb";
		Directory.CreateDirectory(path);
		return path;
	}

	// The main file's path when it is there, else null.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath)) return null;
		string path = expansionFilePath + "/main.obb";
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		File.WriteAllText(GetExpansionFilePath() + "/main.obb", "placeholder expansion file\n");
	}
}
