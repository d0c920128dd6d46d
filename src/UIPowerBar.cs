/*
 * Animates the power fill between two values with iTween and stores the target in curPower at
 * once, so readers see the new value before the animation ends. UpdateSprite maps 0 to 100 onto
 * fillAmount 0 to 1, and Finished runs onFinished.
 */
using UnityEngine;

public class UIPowerBar : MonoBehaviour 
{	
	public int curPower { get; private set; }
	public UISprite spPower;
	
	public EventDelegate.Callback onFinished;
	
	void Awake ()
	{
		curPower = 0;
	}
	
	// 连击开始值到结束值
	public void UpdatePowerBar(int from, int to)
	{
		curPower = to;
		
		// Stops any running tween first, so a new update replaces the old one instead of both
		// driving the sprite.
		iTween.Stop(gameObject);
		
		iTween.ValueTo(gameObject,	iTween.Hash("onupdate", "UpdateSprite",
                               "from",	   from,
                               "to",		   to,
                               "time",		0.25f,
                               "oncomplete", "Finished"
		                               ));
	}
	
	private void UpdateSprite(int cur)
	{	
		spPower.fillAmount = cur * 0.01f;
	}
	
	private void Finished()
	{
		if(onFinished != null) onFinished();
	}
}
