/*
 * Holds one dialog: its lines, left and right images, and an optional mission key in the user
 * prefs. A dialog counts as a story dialog only when it has a positive id and a key. It counts as
 * finished once that key's stored value is positive.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogItem : MonoBehaviour
{
	public int id; 


	public string missionKey = string.Empty;
	public List<DialogPart> dialog = new List<DialogPart>();

	public DialogImage left = new DialogImage();
	public DialogImage right = new DialogImage();


	
	public bool isStoryDialog
	{
		get{ return id > 0 && !string.IsNullOrEmpty(missionKey);}
	}
	
	public bool isFinishedStory
	{
		get
		{
			return MonoSingleton<UserManager>.Instance.userPrefs.GetInt(missionKey) > 0;
		}
	}
	/// <summary>
	/// Writes 1 under the key only when the key is missing or its value is not positive, so a
	/// larger stored value is kept.
	/// </summary>
	public  void  OnFinished()
	{
		if(!string.IsNullOrEmpty(missionKey))
		{
		      UserPrefs p=MonoSingleton<UserManager>.Instance.userPrefs;
		      
		      if(!p.HasInt(missionKey,false)||p.GetInt(missionKey)<=0)
		       {       
		    	     p.SetInt(missionKey, 1);	
		    	     Debug.Log(string.Format("Save Story Dialog Key [{0}]", missionKey));	
		        
		        }
		}
	}
}
