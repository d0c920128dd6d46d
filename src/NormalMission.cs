using UnityEngine;

public class NormalMission : Mission
{
	public enum Type
	{
		BattleTimes,
		SkillLevel,
		RoleOwnNumber,
		RoleLevel,
		DataKey
	}

	public Type type;

	public int need;

	public string dataKey = string.Empty;
	public string dataId=string.Empty;


	public override void OnUpdate ()
	{
		maxStep = need;
		switch(type)
		{
		case Type.BattleTimes:
			currentStep = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(dataKey);
			break;
		case Type.SkillLevel:
			currentStep = MonoSingleton<UserManager>.Instance.GetSkillMaxLv();
			break;
		case Type.RoleOwnNumber:
			currentStep = MonoSingleton<UserManager>.Instance.GetRoleOwnNumber();
			break;
		case Type.RoleLevel:
			currentStep = MonoSingleton<UserManager>.Instance.GetLv();
			break;
		case Type.DataKey:
			currentStep = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(dataKey);
			break;
		}

		if(state == Finished && currentStep < maxStep)
		{
			state = UnLocked;
			Debug.LogWarning("Adjust A Mission Id[" + info.id + "]");
		}
		else if(state == Locked)
		{
			currentStep = 0;
		}

		if(currentStep > maxStep)
		{
			currentStep = maxStep;
		}

		if(state == UnLocked)
		{
			if(currentStep >= maxStep)
			{
                state = Finished;
            }
        }

		else if(state == Awarded)
		{

            if(!string.IsNullOrEmpty(dataId) && !PlayerPrefs.HasKey(dataId))	
			{
			#if !UNITY_EDITOR
				PlayGameHandler.GetInstance.ReportProgress(dataId,100.0);
			  	#endif  
			  	PlayerPrefs.SetInt(dataId,1);
			}
			if(next != null && next.state == Locked)
			{
				next.state = UnLocked;
			}

		}
	}

}
