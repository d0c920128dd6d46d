// Stand-in for iTween (a tweening library, not available here): moves, value counts, punches and camera
// fades that run over frames on an iTween component added to the target and removed when done; the
// callbacks are sent by name (oncomplete to oncompletetarget or the target, onupdate with the value).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCubic }

	enum Kind { Move, Value, Punch, Fade }

	static GameObject fadeGo;
	static float fadeAlpha;

	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	EaseType ease;
	bool started, done, fadeFromAmount;
	Vector3[] points;
	Vector3 basePos, amount;
	float from, to;
	bool ints;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments");
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.Punch);
	}

	// Stops every tween running on the target (not its children).
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Remove();
	}

	// The full-screen fade object, made once and kept until its scene goes.
	public static GameObject CameraFadeAdd()
	{
		if (fadeGo == null)
		{
			fadeGo = new GameObject("iTween Camera Fade");
			fadeGo.AddComponent<GUITexture>();
			SetFade(0f);
		}
		return fadeGo;
	}

	// Fades the screen from its current darkness to "amount".
	public static void CameraFadeTo(Hashtable args) { Fade(args, false); }

	// Jumps the screen to "amount" and fades back to clear.
	public static void CameraFadeFrom(Hashtable args) { Fade(args, true); }

	static void Fade(Hashtable args, bool fromAmount)
	{
		if (fadeGo == null) { Debug.LogError("iTween: call CameraFadeAdd() before fading"); return; }
		fadeGo.SetActive(true);
		float amount = Num(args, "amount", 1f);
		if (fromAmount) SetFade(amount);
		iTween t = Launch(fadeGo, args, Kind.Fade);
		if (t != null) t.fadeFromAmount = fromAmount;
	}

	static void SetFade(float alpha)
	{
		fadeAlpha = alpha;
		fadeGo.guiTexture.color = new Color(0f, 0f, 0f, alpha);
	}

	static iTween Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null) { Debug.LogError("iTween: no target"); return null; }
		Hashtable h = new Hashtable();
		foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = h;
		t.time = Num(h, "time", 1f);
		t.delay = Num(h, "delay", 0f);
		t.ease = h["easetype"] is EaseType ? (EaseType)h["easetype"] : EaseType.linear;
		return t;
	}

	static float Num(Hashtable h, string key, float def)
	{
		object v = h[key];
		return v == null ? def : System.Convert.ToSingle(v);
	}

	void Remove()
	{
		if (kind == Kind.Punch && started && !done) transform.position = basePos; // a stopped punch goes back too
		done = true;
		enabled = false;
		Destroy(this);
	}

	void Begin()
	{
		started = true;
		basePos = transform.position;
		if (kind == Kind.Move)
		{
			Vector3[] path = args["path"] as Vector3[];
			if (path == null || path.Length == 0) path = new Vector3[] { (Vector3)args["position"] };
			bool atStart = path[0] == basePos;
			points = new Vector3[path.Length + (atStart ? 0 : 1)];
			points[0] = basePos;
			System.Array.Copy(path, 0, points, atStart ? 0 : 1, path.Length);
		}
		else if (kind == Kind.Punch)
		{
			amount = (Vector3)args["amount"];
		}
		else if (kind == Kind.Fade)
		{
			float a = Num(args, "amount", 1f);
			from = fadeFromAmount ? a : fadeAlpha;
			to = fadeFromAmount ? 0f : a;
		}
		else
		{
			ints = args["from"] is int && args["to"] is int;
			from = Num(args, "from", 0f);
			to = Num(args, "to", 0f);
		}
	}

	void Update()
	{
		if (done) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started) Begin();
		float p = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		Apply(p);
		if (p >= 1f && !done)
		{
			Remove();
			object target = args["oncompletetarget"];
			GameObject go = target is GameObject ? (GameObject)target : gameObject;
			string method = args["oncomplete"] as string;
			if (!string.IsNullOrEmpty(method) && go != null)
			{
				if (args.ContainsKey("oncompleteparams")) go.SendMessage(method, args["oncompleteparams"]);
				else go.SendMessage(method);
			}
		}
	}

	void Apply(float p)
	{
		float e = ease == EaseType.easeInCubic ? p * p * p : p;
		switch (kind)
		{
			case Kind.Move:
			{
				// Straight segments between the points, each taking an equal share of the time.
				int segs = points.Length - 1;
				if (segs <= 0) { transform.position = points[0]; break; }
				float s = e * segs;
				int i = Mathf.Min((int)s, segs - 1);
				transform.position = Vector3.Lerp(points[i], points[i + 1], s - i);
				break;
			}
			case Kind.Punch:
			{
				// Shakes about the start, dying away, and ends exactly back on it.
				float k = Mathf.Sin(p * Mathf.PI * 4f) * (1f - p);
				transform.position = basePos + amount * k;
				break;
			}
			case Kind.Fade:
				if (fadeGo != null) SetFade(from + (to - from) * e);
				break;
			case Kind.Value:
			{
				float v = p >= 1f ? to : from + (to - from) * e;
				string method = args["onupdate"] as string;
				if (string.IsNullOrEmpty(method)) break;
				object target = args["onupdatetarget"];
				GameObject go = target is GameObject ? (GameObject)target : gameObject;
				if (ints) go.SendMessage(method, Mathf.RoundToInt(v));
				else go.SendMessage(method, v);
				break;
			}
		}
	}
}
