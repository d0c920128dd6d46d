/*
 * After delay seconds, loads the cartoon on the first run (tracked by a PlayerPrefs key) or the
 * main menu otherwise. On a device with needObb set, it first looks up the main expansion file
 * through GooglePlayDownloader. If that file is missing, it shows a download button. The button's
 * DLOBB handler fetches the file, checks for it every half second, and loads it through WWW before
 * changing scene.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour
{
	public bool needObb = true;
	public float delay = 3f;

	public GameObject btnDL;

	void DoLoadLevel()
	{
		if(!PlayerPrefs.HasKey("PlayedCartoon"))
		{
			PlayerPrefs.SetInt("PlayedCartoon", 1);
			UILoading.LoadLevel(SceneType.Cartoon);
		}
		else
		{
			UILoading.LoadLevel(SceneType.MainMenu);
		}	
	}
	
	IEnumerator Start()
	{
		yield return new WaitForSeconds(delay);
		if(Application.isEditor)
		{
			DoLoadLevel();
		}
		else if(needObb)
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			// With no expansion path it only logs a warning, and the logo scene stays up.
			if (string.IsNullOrEmpty(expPath))
			{
				Debug.LogWarning("Not Find expPath " + expPath);
			}
			else
			{
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				if (string.IsNullOrEmpty(mainPath))
				{
					btnDL.SetActive(true);
				}
				else
				{
					DoLoadLevel();
				}
			}
		}
		else
		{
			DoLoadLevel();
		}
	}
	
	public void DLOBB()
	{
		Debug.Log("Click DLOBB ");
		GooglePlayDownloader.FetchOBB();
		StopAllCoroutines();
		StartCoroutine(OBBChkAndLoad());	
	}
	
	IEnumerator OBBChkAndLoad()
	{
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		while (string.IsNullOrEmpty(mainPath))
		{
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			Debug.Log("waiting mainPath " + mainPath);
		}
		
		Debug.Log("DownLoad OBB OK");
		
		string url = "file://" +  mainPath;
		
		Debug.Log("url = " + url);
		
		WWW www = WWW.LoadFromCacheOrDownload(url, 0);

		// A load error is only logged, so the scene does not change.
		yield return www;
		if (www.error != null)
		{
			Debug.Log("wwww error " + www.error);
		}
		else
		{
			DoLoadLevel();
		}
	}
}
