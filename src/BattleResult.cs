/*
 * Holds the outcome of the last battle as static fields, and Reset sets every one of them back to
 * false or zero.
 */
using UnityEngine;

public static class BattleResult
{
	public static bool stageClear = false;
	public static bool isWiner;
	public static int glodUped;
	public static int expUped;
	
	public static int lvUped;
	
	public static void Reset()
	{	
		stageClear = false;
		
		isWiner = false;
		glodUped = 0;
		expUped = 0;
		lvUped = 0;
	}
}
