// Stand-in for the "more apps" cross-promotion ads handler (an ads service, not available here): its
// cache counts as ready once the component has started; ShowMoreApps prints a line.
using UnityEngine;

public class MoreAppHandler : MonoBehaviour
{
	public static bool cacheOK;

	void Awake()
	{
		cacheOK = false;
	}

	void Start()
	{
		cacheOK = true;
	}

	public void ShowMoreApps()
	{
		System.Console.WriteLine("[more apps] shown");
	}
}
