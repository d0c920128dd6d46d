/*
 * Plays a click-through cartoon. Once the user manager exists and has loaded its data, it shows
 * the first panel. Each click shows the next panel, removes earlier ones and turns off this
 * collider until EnableCollider is called. After the last panel it fades the camera out, then
 * records the cartoon as played and loads the main menu.
 */
using UnityEngine;
using System.Collections;

public class Cartoon : MonoBehaviour
{
	public float delay = 2.7f;
	public GameObject[] gos = new GameObject[0];

	int index = 0;
	
	UserManager uMgr;
	GameObject guiFadeGo;
	
	IEnumerator Start()
	{
		while(MonoSingleton<UserManager>.Instance == null)
		{
			yield return 1;
		}
		uMgr = MonoSingleton<UserManager>.Instance;
	
		while (!uMgr.loadedDatas)
		{
			yield return 1;
		}

		yield return new WaitForSeconds(0.15f);
		gos[index].SetActive(true);
	}
	
	void FadeIn()
	{
		guiFadeGo = iTween.CameraFadeAdd();
		iTween.CameraFadeTo(iTween.Hash(
	        "time", 0.33f, 
	        "amount", 1f, 
	        "oncomplete", "LoadLv",
	        "oncompletetarget", this.gameObject)
		);	
	}
	
	void LoadLv()
	{
		uMgr.userPrefs.SetInt("playedCartoon", 1);
		UILoading.LoadLevel(SceneType.MainMenu);
		if(guiFadeGo != null)
		{
			guiFadeGo.SetActive(false);
		}
	}
	
	void OnClick()
	{
		index++;
		if(index >= gos.Length)
		{
			FadeIn();
		}
		else
		{
			gos[index].SetActive(true);
			// At the third panel both earlier panels are destroyed together; after that, each
			// click destroys only the panel before it.
			if(index == 2)
			{
				Destroy(gos[0]);
				Destroy(gos[1]);
			}
			else if(index > 2)
			{
				Destroy(gos[index - 1]);
			}
		}
		this.collider.enabled = false;
	}
	
	public void EnableCollider()
	{
		this.collider.enabled = true;
	}
}
