/*
 * Loads a set of tiled maps from a saved or bundled MapDataInfo, builds one grid of UI widgets,
 * and fills it with sprites and spawned objects for whichever map is current. Start wires shared
 * managers and prefab sets from GlobalManager.loadToPlay onto GlobalManager and UserManager, loads
 * and indexes the maps by key, builds the grid, draws the front map and places the player.
 * SwitchToMap clears the per-map lookups and old children, redraws every tile, then rebuilds the
 * A* map with SetupNode, which sets path penalties and spawns doors, items, NPCs, monsters and
 * DengZhu objects. MapData.current is static and read by the static helpers, so they need a drawn
 * or selected map first. OnDestroy clears the lookups and unhooks what Start placed on the global
 * managers.
 */
using System.Collections;
using System.Collections.Generic;
using AStar;
using UnityEngine;

public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Set to true in Start only when neither the save path nor the bundled file yields a
	/// MapDataInfo.
	/// </summary>
	[HideInInspector]
	public bool loadMapError;

	/// <summary>
	/// Built in Start as platform path + "Save/" + file + ".unity3d"; the loaded map data is
	/// written back here.
	/// </summary>
	public string path { get; private set; }

	/// <summary>
	/// Invoked at the end of every SwitchToMap, after the A* map is rebuilt and all objects are
	/// spawned.
	/// </summary>
	public EventDelegate.Callback onSwitchMapFinished;

	/// <summary>
	/// Added once to the widget grid root's local position in Start; changing them later does not
	/// move the grid.
	/// </summary>
	public float xOffset;
	public float yOffset;

	public GameObject mapRoot;
	public GameObject roleRoot;
	public GameObject pnlMapAboveRole;
	public GameObject pnlDengzhu;
	public GameObject pnlMonster;

	public EquipmentManager equipmentMgr;
	public RoleManager roleMgr;
	public RolePrefabs roleInRoom;

	[HideInInspector]
	public MapDataInfo mapDataInfo;

	public ProfileManager doorMgr;
	public ProfileManager npcMgr;

	private RolePrefabs bossPrefabInMap;
	private RolePrefabs monsterPrefabInMap;
	private GlobalManager gMgr;
	private UserManager uMgr;

	private UIAtlas uiAtlas;

	[HideInInspector]
	public XiaoGuai xiaoguai;

	/// <summary>
	/// Indexed [x, y] and created once in Start, then reused by every map switch, so each map's
	/// nodeDatas must be at least xCount by yCount.
	/// </summary>
	public UIWidget[,] widgets { get; private set; }

	/// <summary>
	/// Set in Start to size / Def.defaultSize and used to scale sprites and the monster y offset.
	/// </summary>
	[HideInInspector]
	public float sizeScale = 1f;

	public int xCount = Def.xCount;
	public int yCount = Def.yCount;
	public int size = Def.defaultSize;

	public int monsterScaleInMap = Def.scaleInMap;
	/// <summary>
	/// Recomputed in Start as sizeScale * Def.offsetYInMap, so the initial value only lasts until
	/// then.
	/// </summary>
	private float monsterYOffset = Def.offsetYInMap;

	/// <summary>
	/// These four lookups are keyed by the NodeData object itself; NodeData does not override
	/// Equals or GetHashCode, so lookups go by reference.
	/// </summary>
	public Dictionary<NodeData, GameObject> activeMonsterGo = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> doors = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> items = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> npcs = new Dictionary<NodeData, GameObject>();
	/// <summary>
	/// Maps each tile widget back to the node drawn on it; rebuilt on every SwitchToMap.
	/// </summary>
	public Dictionary<GameObject, NodeData> nodeDatas = new Dictionary<GameObject, NodeData>();

	/// <summary>
	/// One listener per tile, added in Start in column order; SetEventListeners gives all of them
	/// the same click handler.
	/// </summary>
	[HideInInspector]
	public List<UIEventListener> listeners = new List<UIEventListener>();

	/// <summary>
	/// Map file name taken from GlobalManager's MapPart; used both as the bundled resource name and
	/// inside path.
	/// </summary>
	public string file { get; private set; }

	/// <summary>
	/// Filled in Start from mapDataList; a repeated key makes Start log, request quit and stop.
	/// </summary>
	public Dictionary<string, MapData> mapDatas = new Dictionary<string, MapData>();

	/// <summary>
	/// Undoes the wiring that Start placed on GlobalManager and UserManager, so those managers stop
	/// holding this scene's objects.
	/// </summary>
	void OnDestroy()
	{
		xiaoguai = null;
		activeMonsterGo.Clear();
		doors.Clear();
		items.Clear();
		npcs.Clear();
		nodeDatas.Clear();
		listeners.Clear();
		mapDatas.Clear();

		doorMgr = null;
		npcMgr = null;

		bossPrefabInMap = null;
		monsterPrefabInMap = null;

		uiAtlas = null;

		if (uMgr != null) {
			uMgr.monsterMgr = null;
		}

		if (gMgr != null) {
			gMgr.monsterInMap = null;
			gMgr.monsterInRoom = null;
			gMgr.bossInMap = null;

			gMgr.doorMgr = null;
			gMgr.npcMgr = null;
			gMgr.dengzhuMgr = null;

			uMgr.equipMgr = null;
			uMgr.roleMgr = null;

			gMgr.rolePrefabsInRoom = null;

			gMgr.RemoveDialogItems();
			gMgr.fxClips.Clear();

			if (GlobalManager.roleInMapGo != null) {
				Destroy (GlobalManager.roleInMapGo);
			}

			GlobalManager.roleInMapGo = null;

			// loadToPlay supplied the prefab sets and managers used in Start; it is destroyed with
			// this map and the static reference cleared.
			Destroy (GlobalManager.loadToPlay.gameObject);
			GlobalManager.loadToPlay = null;
		}

	}

	void Awake()
	{
		// Set in Awake so it is in place before Start runs any SaveOrLoad call.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	IEnumerator Start()
	{
		// MakePenalty and SetupNode also test the scene name directly instead of reading this
		// flag.
		if (Application.loadedLevelName == "StoryMode") {
			GameEnd.storyMode = true;
		} else {
			GameEnd.storyMode = false;
		}

		gMgr = MonoSingleton<GlobalManager>.Instance;
		uMgr = MonoSingleton<UserManager>.Instance;

		// Quit is only requested; the coroutine still goes on to the wait loop below.
		if (gMgr == null) {
			Debug.LogWarning ("Need GlobalMgr");
			Application.Quit ();
		}

		// The loop keeps the coroutine alive, frame by frame, until a GlobalManager exists.
		while (gMgr == null) {
			yield return 1;
			gMgr = MonoSingleton<GlobalManager>.Instance;
		}

		if (equipmentMgr != null) {
			uMgr.equipMgr = equipmentMgr;
			uMgr.equipMgr.Hash ();
		}

		if (roleMgr != null) {
			uMgr.roleMgr = roleMgr;
			uMgr.roleMgr.Hash ();
		}

		if (roleInRoom != null) {
			gMgr.rolePrefabsInRoom = roleInRoom;
		}

		// From here on, prefab sets, profile managers, dialog items and effect sounds are all read
		// from GlobalManager.loadToPlay.
		uMgr.monsterMgr = GlobalManager.loadToPlay.monsters;
		uMgr.monsterMgr.Hash ();

		gMgr.monsterInMap = GlobalManager.loadToPlay.monsterInRoom;
		gMgr.monsterInRoom = GlobalManager.loadToPlay.monsterInRoom;

		gMgr.bossInMap = GlobalManager.loadToPlay.bossInMap;
		gMgr.dengzhuMgr = GlobalManager.loadToPlay.dengzhuMgr;

		gMgr.doorMgr = doorMgr;
		gMgr.npcMgr = npcMgr;
		xiaoguai = GlobalManager.loadToPlay.GetComponent<XiaoGuai>();

		if (gMgr.dengzhuMgr != null) {
			gMgr.dengzhuMgr.HashProfiles();
		}

		// Unlike dengzhuMgr, these two must be assigned; dengzhuMgr can be missing only on maps
		// with no DengZhu node, since SetupNode uses it unguarded.
		gMgr.doorMgr.HashProfiles();
		gMgr.npcMgr.HashProfiles();

		if (GlobalManager.loadToPlay.dialogRoot != null) {
			gMgr.AddDialogItems(GlobalManager.loadToPlay.dialogRoot);
		}

		// Cleared before AddRange so clips from an earlier scene are not kept alongside the new
		// ones.
		gMgr.fxClips.Clear();
		gMgr.fxClips.AddRange(GlobalManager.loadToPlay.battleFxSounds);

		// Cached here for SetupNode's monster branch, which picks between them by isBoss.
		bossPrefabInMap = gMgr.bossInMap;
		monsterPrefabInMap = gMgr.monsterInMap;

		MapPart part = gMgr.GetMapPart();
		MonoSingleton<GlobalManager>.Instance.ResetMapPart ();
		file = part.fileName;
		int beginX = part.startX;
		int beginY = part.startY;

		uiAtlas = GlobalManager.loadToPlay.mapAtlas;

		path = Aho.GetPlatformPath(this) + "Save/" + file + ".unity3d";

		// The saved copy at path wins unless UserManager.replaceData is set; otherwise the bundled
		// file is loaded, saved to path and replaceData reset, so later runs read the saved copy.
		// If both loads fail, Start sets loadMapError, quits and stops.
		if (SaveOrLoad.Load<MapDataInfo>(path, false, ref mapDataInfo)
		         && !MonoSingleton<UserManager>.Instance.replaceData) {
        }
        else if (SaveOrLoad.Load<MapDataInfo>(file, true, ref mapDataInfo))
        {
            SaveOrLoad.Save(path, mapDataInfo);
            MonoSingleton<UserManager>.Instance.ResetReplaceData();
        }
        else
        {
            loadMapError = true;
            Debug.LogError("Please Put map data in right file!!");
			Application.Quit ();
			yield break;
        }

        MapData mapData = null;

		for (int i = 0, max = mapDataInfo.mapDataList.Count; i < max; i++) {
			mapData = mapDataInfo.mapDataList[i];
			if (mapDatas.ContainsKey (mapData.key)) {	
				Debug.LogError ("地图名字重复," + mapData.key);
				Application.Quit ();
				yield break;
			} else {
				mapDatas.Add(mapData.key, mapData);
			}
		}

        // front names the starting map; it must be non-empty and one of the loaded keys.
        if (mapDataInfo.front == string.Empty || !mapDatas.ContainsKey(mapDataInfo.front))
        {
            Debug.LogError("请确保mapDataList里面包含地图[" + mapDataInfo.front + "]");
			Application.Quit ();
			yield break;
        }

		MapData.current = mapDatas[mapDataInfo.front];
		// The 1f forces float division; for example size 48 with defaultSize 32 gives 1.5, where
		// integer division would give 1.
		sizeScale = 1f * size / Def.defaultSize;
		monsterYOffset = sizeScale * Def.offsetYInMap;
		
		GameObject widgetRoot = null;

		// Grid building, the first draw and player placement all run only when astarMgr exists;
		// otherwise Start logs, requests quit and stops.
		AStarManager aMgr = MonoSingleton<GlobalManager>.Instance.astarMgr;
		if (aMgr != null) {
			aMgr.rayCamera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
			GameObject cameraGo = aMgr.rayCamera.gameObject;

			// widgetRoot comes back through out and is only used to apply the offsets; widgets is
			// what every later method indexes.
			widgets = NGUITools2.AddWidgetTable (mapRoot, xCount, yCount, size, 0, out widgetRoot);
			widgetRoot.transform.localPosition += new Vector3 (xOffset, yOffset, 0);
			for (int x = 0; x < xCount; x++) {
				for (int y = 0; y < yCount; y++) {
					listeners.Add(UIEventListener.Get(widgets[x, y].gameObject));
				}
			}

			// Must come after the grid and listeners exist, since SwitchToMap indexes widgets for
			// every tile.
			SwitchToMap(MapData.current);

			// Without a role object, mover, playerAnim and mapMgr stay unset and no saved floor is
			// restored.
			if (GlobalManager.roleInMapGo != null) {
				Transform trans = GlobalManager.roleInMapGo.transform;
				trans.parent = roleRoot.transform;
				trans.localScale = Vector3.one;
				// Only x and y come from the start tile; z keeps the role's own depth.
				Vector3 pos = widgets[beginX, beginY].transform.position;
				pos.z = trans.position.z;
				trans.position = pos;

				GlobalManager.mover = GetComponent<MoveController>();
				GlobalManager.mover.Init(trans, cameraGo.GetComponentInParent<UIRoot>());
				GlobalManager.playerAnim = GlobalManager.mover.moveTarget.GetComponentInChildren<RoleAnimInMap>();
				GlobalManager.mapMgr = this;
				if (MonoSingleton<GameController>.Instance != null) {
					MonoSingleton<GameController>.Instance.AttachEvents ();
				}

				// Three cases: no saved floor records the start tile and front map; a different
				// saved floor switches to it and moves the role to lastX, lastY; the same floor
				// resets the saved coordinates to the start tile if they differ.
				GameController2 gameController = GameObject.FindObjectOfType<GameController2>();
				if (gameController != null) {
					gameController.AttachEvents ();
					if (!string.IsNullOrEmpty (gameController.data.lastFloor)) {
						if (gameController.data.lastFloor != MapData.current.key) {
							MapData md = null;
							for (int i = 0, max = mapDataInfo.mapDataList.Count; i < max; i++) {
								md = mapDataInfo.mapDataList [i];
								if (md.key == gameController.data.lastFloor) {
									MapData.current = md;
									SwitchToMap (md);
									// Works for any floor because all maps share the one widget
									// grid.
									GlobalManager.mover.moveTarget.position = widgets [gameController.data.lastX, gameController.data.lastY].transform.position;
								}
							}
						} else {
							if (gameController.data.lastX != beginX || gameController.data.lastY != beginY) {
								gameController.data.lastX = beginX;
								gameController.data.lastY = beginY;
								GlobalManager.mover.moveTarget.position = widgets [beginX, beginY].transform.position;
							}
						}
					} else {
						gameController.data.lastX = beginX;
						gameController.data.lastY = beginY;
						gameController.data.lastFloor = MapData.current.key;
					}
				}
			}

		} else {
			Debug.LogError ("Please Set Up Role's Prefab");
			Application.Quit ();
			yield break;
		}
	}

	/// <summary>
	/// Scans the whole current map column by column (x outer) and returns matching nodes in that
	/// order; an empty list when none match.
	/// </summary>
	public static List<NodeData> GetAllEntity(int typeId)
	{
		List<NodeData> ret = new List<NodeData>();
		int xMax = MapData.current.nodeDatas.GetLength(0);
		int yMax = MapData.current.nodeDatas.GetLength(1);
		NodeData nodeData = null;
		for (int i = 0; i < xMax; i++) {
			for (int j = 0; j < yMax; j++) {
				nodeData = MapData.current.nodeDatas[i, j];
				if (nodeData.typeId == typeId) {
					ret.Add(nodeData);
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Linear search in list order; returns null when no map has the key.
	/// </summary>
	public MapData GetMapData(string key)
	{
		MapData md = null;
		for (int i = 0, max = mapDataInfo.mapDataList.Count; i < max; i++) {
			md = mapDataInfo.mapDataList[i];
			if (md.key == key) {
				return md;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns an empty string when no map has been selected yet.
	/// </summary>
	public static string GetCurrentMapName()
	{
		if (MapData.current != null) {
			return MapData.current.key;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Removes the entry before destroying the object; does nothing when the node has no spawned
	/// item.
	/// </summary>
	public void DestroyItemGo(NodeData stayIn)
	{
		if (items.ContainsKey(stayIn)) {
			GameObject go = items[stayIn];
			items.Remove(stayIn);
			Destroy(go);
		}
	}

	/// <summary>
	/// Replaces each tile's click handler, so any earlier handler on a tile is dropped.
	/// </summary>
	public void SetEventListeners(UIEventListener.VoidDelegate callback)
	{
		for (int i = 0, max = listeners.Count; i < max; i++) {
			listeners[i].onClick = callback;
		}
	}

	/// <summary>
	/// Scales each sprite's current size and floors it, so repeated calls compound; for example
	/// width 33 at sizeScale 1.5 becomes 49. Null entries are skipped.
	/// </summary>
	public void ApplyScaleSize(params UISprite[] sp)
	{
		UISprite s = null;
		for (int i = 0, max = sp.Length; i < max; i++) {
			s = sp[i];
			if (s != null) {
				s.width = Mathf.FloorToInt (sizeScale * s.width);
				s.height = Mathf.FloorToInt (sizeScale * s.height);
			}
		}
	}
	
	/// <summary>
	/// Same scaling as the overload above, but also sets each sprite's depth first; SetupNode
	/// passes 4.
	/// </summary>
	public void ApplyScaleSize(int depth, params UISprite[] sp)
	{
		UISprite s = null;
		for (int i = 0, max = sp.Length; i < max; i++) {
			s = sp[i];
			if (s != null) {
				s.depth = depth;
				s.width = Mathf.FloorToInt (sizeScale * s.width);
				s.height = Mathf.FloorToInt (sizeScale * s.height);
			}
		}
	}

	/// <summary>
	/// Finds the start tile: among the type 5 entrances of the current map, the one whose target
	/// map comes earliest in mapDataList, then its first free neighbour (typeId 0), checked up,
	/// down, left, right. Returns null if there is no entrance or no neighbour is free.
	/// </summary>
	public NodeData GetBornNode()
	{
		List<int> mapIndexList = new List<int> ();
		Dictionary<int, NodeData> indexNodeDict = new Dictionary<int, NodeData>();
		NodeData entranceNode = null;
		for (int i = 0; i < xCount; i++) {
			for (int j = 0; j < yCount; j++) {
				entranceNode = MapData.current.nodeDatas[i, j];
				if (entranceNode.typeId == Def.Entrance) {
					// IndexOf gives -1 when the entrance leads to no known map, and -1 wins the
					// Min below. Of two entrances to the same map, the first found is kept.
					int mapIndex = mapDataInfo.mapDataList.IndexOf(GetToMapByEntrance(entranceNode));
					mapIndexList.Add (mapIndex);
					if (!indexNodeDict.ContainsKey(mapIndex)) {
						indexNodeDict.Add(mapIndex, entranceNode);
					}
				}
			}
		}

		if (indexNodeDict.Count == 0) {
			return null;
		}
		entranceNode = indexNodeDict[Mathf.Min (mapIndexList.ToArray ())];

		NodeData[] n = new NodeData[4];

		//向上
		if (entranceNode.y + 1 < yCount) {
			n[0] = MapData.current.nodeDatas[entranceNode.x, entranceNode.y + 1];
		}
		//向下
		if (entranceNode.y - 1 >= 0) {
			n[1] = MapData.current.nodeDatas[entranceNode.x, entranceNode.y - 1];
		}
		//向左
		if (entranceNode.x - 1 >= 0) {
			n[2] = MapData.current.nodeDatas[entranceNode.x - 1, entranceNode.y];
		}
		//向右
		if (entranceNode.x + 1 < xCount) {
			n[3] = MapData.current.nodeDatas[entranceNode.x + 1, entranceNode.y];
		}

		for (int k = 0; k < 4; k++) {
			if (n[k] != null) {
				if (n[k].typeId == Def.Empty) {
					return n[k];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns the map whose key equals nd.toMap; logs and returns null when nd is not an entrance
	/// or no map matches.
	/// </summary>
	public MapData GetToMapByEntrance(NodeData nd)
	{
		if (nd.typeId != Def.Entrance) {
			Debug.LogWarning(233);
		} else {
			MapData md = null;
			for (int i = 0, max = mapDataInfo.mapDataList.Count; i < max; i++) {
				md = mapDataInfo.mapDataList[i];
				if (md.key == nd.toMap) {
					return md;
				}
			}

			Debug.LogWarning("hh");
		}

		return null;
	}

	/// <summary>
	/// Returns true only when the key exists and is not already current; on false nothing is
	/// redrawn.
	/// </summary>
	public bool SwitchToMap(string key)
	{
		MapData md = null;
		for (int i = 0, max = mapDataInfo.mapDataList.Count; i < max; i++) {
			md = mapDataInfo.mapDataList[i];
			if (md.key == key) {
				break;
			} else {
				md = null;
			}
		}
		
		bool ret = md != null && md != MapData.current;
		
		if (ret) {
			SwitchToMap(md);
		}
		
		return ret;
	}

	/// <summary>
	/// Redraws even when md is already current. Order matters: lookups and old children are cleared
	/// first, tiles are redrawn, then the A* rebuild runs SetupNode, which fills the lookups again.
	/// </summary>
	public void SwitchToMap(MapData md)
	{
		if (MapData.current != md) {
			MapData.current = md;
		}

		doors.Clear();
		activeMonsterGo.Clear();
		items.Clear();
		npcs.Clear();
		nodeDatas.Clear();

		NodeData[,] datas = MapData.current.nodeDatas;
		NodeData nodeData = null;
		UIWidget widget = null;
		NodeSpriteData nodeSpriteData = null;
		UISprite sp = null;
		List<NodeSpriteData> lst = null;

		if (pnlMapAboveRole != null) {
			for (int c = pnlMapAboveRole.transform.childCount - 1; c >= 0; c--) {
				Destroy(pnlMapAboveRole.transform.GetChild (c).gameObject);
			}
		}

		for (int d = pnlMonster.transform.childCount - 1; d >= 0; d--) {
			Destroy(pnlMonster.transform.GetChild (d).gameObject);
		}

		if (pnlDengzhu != null) {
			for (int d = pnlDengzhu.transform.childCount - 1; d >= 0; d--) {
				Destroy(pnlDengzhu.transform.GetChild (d).gameObject);
			}
		}

		for (int i = 0; i < xCount; i++) {
			// Depth band per tile: depthBase restarts at 0 for each column and drops by 8 per row, and
			// sprite s of a tile gets depth depthBase + s. For example, at row 0 sprite 2 gets -8 + 2 =
			// -6, and at row 1 it gets -16 + 2 = -14. Tiles with a higher y are drawn further
			// back, and up to 8 sprites fit in a tile before its band runs into the next row.
			int depthBase = 0;
			for (int j = 0; j < yCount; j++) {
				depthBase -= 8;
				nodeData = datas[i, j];
				// Writes each node's grid position back into it; GetBornNode, SetupNode and
				// BornPoint read these fields.
				nodeData.x = i;
				nodeData.y = j;

				widget = widgets[i, j];
				nodeDatas.Add(widget.gameObject, nodeData);
				for (int c = widget.transform.childCount - 1; c >= 0; c--) {
					Destroy(widget.transform.GetChild (c).gameObject);
				}

				lst = nodeData.spriteDataList;
				// Walks backwards so RemoveAt on a blank sprite entry does not shift entries still
				// to be visited; s also sets the sprite's depth offset.
				for (int s = lst.Count - 1; s >= 0; s--) {
					nodeSpriteData = lst[s];
					if (nodeSpriteData.spName == string.Empty) {
						lst.RemoveAt(s);
						continue;
					}
					
					sp = NGUITools2.AddSprite (widget.gameObject, uiAtlas, nodeSpriteData.spName, UIBasicSprite.Type.Sliced, depthBase + s, size, 0);
					
					// 1 flips horizontally, 2 vertically, 3 both; any other value means no flip.
					if (nodeSpriteData.flip == 1) {
						sp.flip = UIBasicSprite.Flip.Horizontally;
					} else if (nodeSpriteData.flip == 2) {
						sp.flip = UIBasicSprite.Flip.Vertically;
					} else if (nodeSpriteData.flip == 3) {
						sp.flip = UIBasicSprite.Flip.Both;
					} else {
						sp.flip = UIBasicSprite.Flip.Nothing;
					}
					
					NGUITools2.Constrain (sp, UIWidget.Pivot.Bottom, widget);
					NGUITools2.AddPixels (sp, 1);
					
					// Sprites with spDepth of 100 or more move to pnlMapAboveRole to draw above
					// the role, and are cleared from that panel at the next switch.
					if (nodeSpriteData.spDepth >= 100) {
						sp.transform.parent = pnlMapAboveRole.transform;
					}
				}
			}
		}

		// The new A* map is sized from xCount and yCount; SetupNode reads MapData.current and
		// widgets for each node it is handed.
		MonoSingleton<GlobalManager>.Instance.astarMgr.CreateMap(xCount, yCount);
		MonoSingleton<GlobalManager>.Instance.astarMgr.map.Handle (SetupNode);

		if (onSwitchMapFinished != null) {
			onSwitchMapFinished();
		}

		System.GC.Collect ();
	}

	/// <summary>
	/// Leaves the penalty unchanged for types not listed. Example: a Monster node costs 200 in
	/// StoryMode and 100 in other scenes.
	/// </summary>
	public static void MakePenalty(Node n, NodeData nd)
	{
		if (Application.loadedLevelName == "StoryMode") {
			switch (nd.typeId)
			{
			case Def.Entrance:
				n.penalty = 100;
				break;
			case Def.Monster:
				n.penalty = 200;
				break;
			case Def.Npc:
				n.penalty = 100;
				break;
			case Def.Door:
				n.penalty = 100;
				break;
			}
		} else {
			switch (nd.typeId)
			{
			case Def.Entrance:
				n.penalty = 150;
				break;
			case Def.Monster:
				n.penalty = 100;
				break;
			case Def.Npc:
				n.penalty = 100;
				break;
			case Def.Door:
				n.penalty = 150;
				break;
			}
		}
	}
	
	/// <summary>
	/// Sets the node's penalty, then, when hashId is positive, looks up a profile by typeId to
	/// choose a prefab and lookup dictionary, spawns it under the tile widget and reparents
	/// monsters and DengZhu objects. Returns false only for Building nodes.
	/// </summary>
	bool SetupNode(Node n) {
		NodeData nd = MapData.current.nodeDatas [n.x, n.y];
		MakePenalty (n, nd);
		UIWidget widget = widgets [nd.x, nd.y];
		if (nd.hashId > 0) {
			GameObject prefab = null;
			Dictionary<NodeData, GameObject> dictItem = null;
			Profile p = null;

			switch (nd.typeId) {
			case Def.Door:
				if (gMgr.doorMgr.GetProfile(nd.hashId, out p)) {
					prefab = p.prefab;
				}
				dictItem = doors;
				break;
			case Def.Item:
				if (gMgr.itemMgr.GetProfile(nd.hashId, out p)) {
					prefab = p.prefab;
				}
				dictItem = items;
				break;
			case Def.Npc:
				if (gMgr.npcMgr.GetProfile(nd.hashId, out p)) {
					prefab = p.prefab;
				}
				dictItem = npcs;
				break;
			case Def.Monster:
				if (gMgr.monsterMgr.GetProfile(nd.hashId, out p)) {
					MonsterProfile monsterProfile = p as MonsterProfile;
					if (monsterProfile != null) {
						string monsterKey = monsterProfile.monsterKey;
						if (!string.IsNullOrEmpty (monsterKey)) {
							// Bosses use the boss prefab set; in ClassicMode the monster set is
							// always used, with xiaoguai's prefab as fallback when the key has no
							// prefab.
							RolePrefabs rp = monsterProfile.isBoss ? bossPrefabInMap : monsterPrefabInMap;
							if (Application.loadedLevelName == "ClassicMode") {
								rp = monsterPrefabInMap;
								prefab = rp.GetGO(monsterKey);
								if (prefab == null) {
									if (xiaoguai != null) {
										prefab = xiaoguai.prefab;
										if (prefab == null) {
											Debug.LogWarning ("Not Find Prefab " + monsterProfile.monsterKey);
											Application.Quit ();
										}
									} else {
										Debug.LogWarning ("EEEEEEEEEEEEEEE");
										Application.Quit ();
									}
								}
							} else if (rp == null) {
								Debug.LogWarning ("HHHHHHHHHH");
								Application.Quit ();
							} else {
								prefab = rp.GetGO(monsterKey);
								if (prefab == null) {
									Debug.LogWarning ("Not Find Prefab " + monsterProfile.monsterKey);
									Application.Quit ();
								}
							}
						}
					}
				}
				dictItem = activeMonsterGo;
				break;
			case Def.DengZhu:
				if (gMgr.dengzhuMgr.GetProfile(nd.hashId, out p)) {
					prefab = p.prefab;
				}

				// The DengZhu tile is made unwalkable even when its profile lookup fails.
				MonoSingleton<GlobalManager>.Instance.astarMgr.map.Get(nd.x, nd.y).walkable = false;

				break;
			}

			if (prefab != null) {
				GameObject go = NGUITools.AddChild(widget.gameObject, prefab);
				go.name = prefab.name;

				if (nd.typeId == Def.Monster) {
					MonsterProfile mp = null;
					if (gMgr.monsterMgr.GetProfile<MonsterProfile>(nd.hashId, out mp)) {
						// The callback captures go and mp; in StoryMode bosses skip it and keep
						// the prefab's own scale, position and skin.
						EventDelegate.Callback cb = delegate {
							go.transform.localScale = new Vector3(monsterScaleInMap, monsterScaleInMap, 1); 
							go.transform.localPosition = new Vector3(0, monsterYOffset, Def.offsetZInMap);
							
							if (xiaoguai != null) {
								string skinKey = xiaoguai.GetSkin(mp.monsterKey);
								if (!string.IsNullOrEmpty(skinKey)) {
									SkeletonAnimation sa = go.GetComponentInChildren<SkeletonAnimation>();
									sa.initialSkinName = skinKey;
									sa.Reset();
								}
							}
						};

						if (Application.loadedLevelName == "StoryMode") {
							if (!mp.isBoss) {
								cb();
							} 
						} else {
							cb();
						}
						
					} else {
						Debug.LogWarning("LLLLLLLLL");
					}

					// Monsters end up under pnlMonster, whose children SwitchToMap destroys on the
					// next switch.
					go.transform.parent = pnlMonster.transform;
				} else if (nd.typeId == Def.DengZhu) {
					go.transform.localScale = new Vector3(monsterScaleInMap, monsterScaleInMap, 1); 
					go.transform.localPosition = new Vector3(0, monsterYOffset, Def.offsetZInMap);
					go.transform.parent = pnlDengzhu.transform;
				} else {
					// Doors, items and NPCs stay under the tile widget, so they are destroyed with
					// the tile's children on the next switch.
					ApplyScaleSize(4, go.GetComponentsInChildren<UISprite>()); 
				}
				// Each NodeData can own at most one spawned object per dictionary; Add throws on a
				// repeat. These lookups are cleared at the start of every SwitchToMap. A DengZhu
				// (type 9) has no lookup: pnlDengzhu holds it.
				if (dictItem != null) {
					dictItem.Add(nd, go);
				}
			}
		}

		return nd.typeId != Def.Building;
	}

	/// <summary>
	/// Finds a free neighbour of stayIn's destination tile (toX, toY) in toMd, trying first the
	/// tile in the lastDir direction, then the opposite one, then the two sides. Returns false with
	/// bronNd null when none is free or lastDir is not a known direction.
	/// </summary>
	public static bool BornPoint(MapData toMd, NodeData stayIn, int lastDir, out NodeData bronNd)
	{
		bronNd = null;
		NodeData n = null;
		NodeData fromNd = toMd.nodeDatas[stayIn.toX, stayIn.toY];
		
		// Position is read from the destination node's own x and y fields, which SwitchToMap sets
		// when that map is drawn.
		int x = fromNd.x, y = fromNd.y;
		//0:up, 1:down, 2:left, 3:right;常规方向是朝上
		NodeData[] ns = new NodeData[4];
		int width = toMd.nodeDatas.GetLength(0),
		    height = toMd.nodeDatas.GetLength(1);
		
		switch (lastDir)
		{
		case Def.Up:
			if (y + 1 <= height - 1) {
				ns[0] = toMd.nodeDatas[x, y + 1];
			}
			if (y - 1 >= 0) {
				ns[1] = toMd.nodeDatas[x, y - 1];
			}
			if (x - 1 >= 0) {
				ns[2] = toMd.nodeDatas[x - 1, y];
			}
			if (x + 1 <= width - 1) {
				ns[3] = toMd.nodeDatas[x + 1, y];
			}
			break;
		case Def.Down:
			if (y - 1 >= 0) {
				ns[0] = toMd.nodeDatas[x, y - 1];
			}
			if (y + 1 <= height - 1) {
				ns[1] = toMd.nodeDatas[x, y + 1];
			}
			if (x - 1 >= 0) {
				ns[2] = toMd.nodeDatas[x - 1, y];
			}
			if (x + 1 <= width - 1) {
				ns[3] = toMd.nodeDatas[x + 1, y];
			}
			break;
		case Def.Left:
			if (x - 1 >= 0) {
				ns[0] = toMd.nodeDatas[x - 1, y];
			}
			if (x + 1 <= width - 1) {
				ns[1] = toMd.nodeDatas[x + 1, y];
			}
			if (y + 1 <= height - 1) {
				ns[2] = toMd.nodeDatas[x, y + 1];
			}
			if (y - 1 >= 0) {
				ns[3] = toMd.nodeDatas[x, y - 1];
			}
			break;
		case Def.Right:
			if (x + 1 <= width - 1) {
				ns[0] = toMd.nodeDatas[x + 1, y];
			}
			if (x - 1 >= 0) {
				ns[1] = toMd.nodeDatas[x - 1, y];
			}
			if (y + 1 <= height - 1) {
				ns[2] = toMd.nodeDatas[x, y + 1];
			}
			if (y - 1 >= 0) {
				ns[3] = toMd.nodeDatas[x, y - 1];
			}
			break;
		default:
			Debug.LogWarning(233);
			return false;
		}
		
		for (int i = 0; i < 4; i++) {
			n = ns[i];
			if (n != null) {
				if (n.typeId == Def.Empty) {
					bronNd = n;
					break;
				}
			}
		}
		
		return bronNd != null;
	}
}

/// <summary>
/// One sprite layer on a tile; an empty spName is removed at draw time, and spDepth of 100 or more
/// draws above the role.
/// </summary>
[System.Serializable]
public class NodeSpriteData
{
	public int spDepth;
	public string spName = string.Empty;
	public int flip;//1,2,3
}

/// <summary>
/// toX and toY default to -1 until set; BornPoint indexes with them, so they must be set on
/// entrances used there. A positive hashId makes SetupNode spawn an object.
/// </summary>
[System.Serializable]
public class NodeData
{
	public int x;
	public int y;
	public string toMap = string.Empty;
	public int typeId, hashId;
	public int toX = -1;
	public int toY = -1;

	public List<NodeSpriteData> spriteDataList = new List<NodeSpriteData>();

	public override string ToString ()
	{
		return string.Format ("[NodeData : x={0}, y={1}, toMap={2}, typeId={3}, hashId={4}, toX={5}, toY={6}]",
		                      x, y, toMap, typeId, hashId, toX, toY);
	}
}

/// <summary>
/// current is static, so it is shared by every MapManager instance and by the static helpers.
/// </summary>
[System.Serializable]
public class MapData
{
	/// <summary>
	/// Indexed [x, y], matching the widgets grid.
	/// </summary>
	public NodeData[,] nodeDatas;

	public string key = string.Empty;

	public string atlas = string.Empty;

	public static MapData current = null;
}
