/*
 * Holds the assets a play scene needs: map atlas and music, battle backgrounds, role prefab sets,
 * managers, a dialog root and battle sound effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadToPlay : MonoBehaviour
{
	public UIAtlas mapAtlas;
	public AudioClip mapBGM;
	public Texture battleBg;
	public Texture battleAcceptBg;
	public RolePrefabs bossInMap;
	public RolePrefabs monsterInRoom;
	public RoleManager monsters;
	public ProfileManager dengzhuMgr;
	public GameObject dialogRoot;
	public List<AudioClip> battleFxSounds = new List<AudioClip>();
}
