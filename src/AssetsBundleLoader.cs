/*
 * Loads a GameObject from a bundle file in the data folder. Awake builds the file URL, then the
 * Start coroutine downloads the bundle, loads the asset asynchronously and logs it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Assets bundle loader.
/// </summary>
public class AssetsBundleLoader : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares it; Awake fills it before the Start coroutine reads index
	/// 0.
	/// </summary>
	private static string[] urls = null;
	
	private void Awake ()
	{
		// 只要是有关物理平台的接口调用都只能放到Awake这里执行
		urls = new[] {"file://" + Application.dataPath + "/Cube.unity3d"};
	}
	
	private IEnumerator Start ()
	{
		WWW www = new WWW (urls [0]);
		// 等待数据下载到本地
		yield return www;
		// www.assetBundle已经是下来的AssetBundle包
		AssetBundle assetbundle = www.assetBundle;
		// 打开指定包下的资源到内存中
		AssetBundleRequest request = assetbundle.LoadAsync ("Cube", typeof(GameObject));
		yield return request;

		GameObject go = request.asset as GameObject;
		Debug.Log (go);
		// 第一个参数表示资源包摧毁时候，其内部资源是否跟着一起摧毁
		assetbundle.Unload (false);
		www.Dispose ();
	}

}
