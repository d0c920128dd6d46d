/*
 * A timed tap target in battle. Its fill bar drains over 4.5 seconds and steps from green to
 * yellow to red at 1.5 and 3 seconds. Tapping it adds up[state] to the shared powerUp total, sends
 * a trail effect toward the collect location and shrinks the button. When the last active button
 * finishes, it pushes the total into the power bar and clears it. An untapped button grows, fades
 * and finishes at 4.5 seconds without adding its own power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerButton : MonoBehaviour
{
	public const int Green = 0;
	public const int Yellow = 1;
	public const int Red = 2;
	
	public static int colorWeakness = Green;
	
	public int state { get; private set; }	// green(0), yellow(1), red(2)
	
	public UISprite spBar;
	
	/// <summary>
	/// Holds the buttons still running, and Finish treats an empty list as the signal that the last
	/// one is done.
	/// </summary>
	public static List<PowerButton> actives = new List<PowerButton>();
	/// <summary>
	/// Sum of up[state] over the buttons tapped since the last reset.
	/// </summary>
	public static int powerUp = 0;
	
//	public values
	public int[] up = new int[3];
	public string[] spNames = new string[3];
	public List<GameObject> fxPrefabs = new List<GameObject>();
	
//	privates
	private static GameObject fxRoot = null;
	public GameObject trailPrefab;
	
	private bool clicked;
	
	private GameObject fx;
	
	// 特效播放完毕销毁调用
	public static EventDelegate.Callback onFinished;

	void OnDestroy()
	{
		if(fx != null) Destroy(fx);
	}
	/// <summary>
	/// Reached from the grow-and-fade tween of an untapped button or from the trail's iTween
	/// completion of a tapped one.
	/// </summary>
	private void Finish ()
	{
		actives.Remove(this);
		
		if(actives.Count == 0)
		{
			if(onFinished != null) onFinished();
			
			UIPowerBar bar = GameController.Instance.battleMenu.powerBar;
			
			int from = bar.curPower;
			
			// Example: curPower 90 with powerUp 25 targets 115, which is clamped to 100. At 100
			// the bar is left alone, but powerUp is still cleared.
			if(from < 100)
			{
				int to = bar.curPower + powerUp;
				
				if(to > 100) to = 100;
				
				bar.onFinished = new EventDelegate.Callback(delegate (){
					GameController.Instance.battleMenu.UpdateSkillBtnIcon();
				});
				
//				for updating Completion Values while figthting
				bar.UpdatePowerBar(from, to);
			}
			
			powerUp = 0;
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// The clicked flag makes the effects spawn only once, and the Start loop watches it to leave
	/// the countdown.
	/// </summary>
	void OnClick()
	{
		if(clicked) return;
		
		if(fxRoot == null) fxRoot = HUDRoot.go;
		
		if(fxRoot != null)
		{
			GameObject fxPrefab = null, go = null;
			UISpriteAnimation sp = null;
			
			for(int i = 0, max = fxPrefabs.Count; i < max; i++)
			{
				fxPrefab = fxPrefabs[i];
				
				go = NGUITools.AddChild(fxRoot, fxPrefab);
				go.transform.position = transform.position;
				
				sp = go.GetComponentInChildren<UISpriteAnimation>();
				
				if(sp != null) go.AddComponent<SpAnimFinish>();
			}
		}
		
		clicked = true;
	}
	
	IEnumerator Start ()
	{
		actives.Add(this);
		
		TweenScale tweenScale = GetComponent<TweenScale>();
		
		state = Green;
		
		// The collider stays off until the appear tween ends, so taps during the scale-in are
		// ignored.
		collider.enabled = false;
		
		yield return new WaitForSeconds(tweenScale.duration);
		
		Destroy(tweenScale);
		
		float amount = 0f;
		
		// The bar drains fully in 4.5 s: after 1.5 s, amount is about 0.33 and fillAmount about
		// 0.67.
		const float speed = 1f / 4.5f;
		
		collider.enabled = true;
		
		Aho.YieldSeconds(this, 1.5f, delegate (){
			state++;
			spBar.spriteName = spNames[state];
		});
		
		Aho.YieldSeconds(this, 3f, delegate (){
			state++;
			spBar.spriteName = spNames[state];
		});
		
		Aho.YieldSeconds(this, 4.5f, delegate (){
			StopAllCoroutines();
			TweenScale.Begin(gameObject, 0.3f, Vector3.one * 2f).SetOnFinished(new EventDelegate.Callback(Finish), true);
			
			TweenAlpha.Begin(gameObject, 0.29f, 0f);
		});

		while(!clicked)
		{
			yield return 1;
			amount += speed * Time.deltaTime;
			spBar.fillAmount = 1f - amount;
		}
		
		collider.enabled = false;
		
		if(!BattleController.Instance.noPassThisTurn)
		{
			BattleController.Instance.noPassThisTurn = true;
		}
		
		// state is read at tap time, so a tap after 3 s uses up[2].
		powerUp += up[state];
		
		// Keeps the highest state tapped so far, so a green tap after a red one leaves it at 2.
		if(colorWeakness <= state) colorWeakness = state;
		
		StopAllCoroutines();
		
		fx = Instantiate(trailPrefab, transform.position + Vector3.back, Quaternion.identity) as GameObject;
		
		TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
		
		// The path runs through a midpoint randomly shifted by up to a third of the half distance,
		// which curves the trail. Completion calls Finish on this button.
		Aho.YieldSeconds(this, 0.15f, delegate (){
			
			Vector3[] paths = new Vector3[3];
			paths[0] = fx.transform.position;
			paths[2] = BattleController.Instance.collectLocation.position + Vector3.back;
			paths[1] = Vector3.Lerp(paths[0], paths[2], 0.5f);
			
			float span = Vector3.Distance(paths[0], paths[1]);
			
			float move = span * 0.33f;
			
			paths[1] += new Vector3(Random.Range(-move, move), Random.Range(-move, move), 0f);
			
			iTween.MoveTo(fx,
			              iTween.Hash("time",			0.8f,
			            "path",			paths,
			            "easeType", 	iTween.EaseType.easeInCubic,
			            "oncomplete",	"Finish",
			            "oncompletetarget", gameObject
						));
			
			Destroy(fx, 1f);
		});
	}
}
