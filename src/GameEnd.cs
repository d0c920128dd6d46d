/*
 * Ending screen. It fades in one texture in story mode and the other texture otherwise. Three
 * seconds after the fade ends it turns on the click collider. A click turns the collider off,
 * fades out and loads the main menu.
 */
using UnityEngine;

public class GameEnd : MonoBehaviour
{
	public UITexture ui;
	public Texture tex;
	public Texture tex1;
	public float duration = 1f;

	static public  bool storyMode =true;
	static EventDelegate.Callback wz;
	
	void Start()
	{

        if(storyMode)
			{    ui.mainTexture = tex; }
			else{    ui.mainTexture = tex1; }
			
		TweenAlpha.Begin(ui.gameObject, duration, 1f).SetOnFinished(
			delegate () { 
				Aho.YieldSeconds(this, 3f, 
					delegate () {
						collider.enabled = true; 
					}
				);
			}
		);
	}
	
	void OnClick()
	{
		collider.enabled = false;
		TweenAlpha.Begin(ui.gameObject, duration, 0f).SetOnFinished(
			delegate () { UILoading.LoadLevel(SceneType.MainMenu); }
		);

	}
}
