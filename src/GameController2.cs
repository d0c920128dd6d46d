using UnityEngine;
using System.Collections.Generic;
using AStar;
using System;

/// <summary>
/// Classic-mode counterpart of GameController. It owns the run (data), turns tile clicks into
/// moves and handles what each step meets: monsters are fought only when the hero is sure to win,
/// doors open with a key of their colour, items change the run and entrances change the floor.
/// </summary>
public class GameController2 : MonoBehaviour {

    public ClassicModeData data;

    public UISelectTiper selectTiper;

    private AStarManager astarMgr;
    private BattleController2 battler;
    private UIRoleStatus roleStatus;

    private string dataPath;
    private string mapPath;
    private MapDataInfo mapDataInfo;

    private void Awake() {
        // This runs before any SaveOrLoad call in this class, as in GameController.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        if (MonoSingleton<GlobalManager>.Instance != null && astarMgr == null)
            astarMgr = MonoSingleton<GlobalManager>.Instance.astarMgr;
        battler = GetComponent<BattleController2>();
        roleStatus = GetComponent<UIRoleStatus>();

        // MapManager reads data in its Start coroutine, so the run must be here before that.
        // The saved run wins; without one a new run starts from the bundled "classic".
        dataPath = Aho.GetPlatformPath(this) + "Save/Classic/data.unity3d";
        if (!SaveOrLoad.Load<ClassicModeData>(dataPath, false, ref data)) {
            if (!SaveOrLoad.Load<ClassicModeData>("classic", true, ref data)) {
                Debug.LogError("Please Put classic data in right file!!");
                data = new ClassicModeData();
            }
        }
    }

    private void Start() {
        // The status panel shows the run from the first frame.
        UpdateRolePanel();
    }

    private void OnDestroy() {
        Save();

        // Once mapDataInfo is released, nothing else can save this map.
        if (mapDataInfo != null) {
            if (GlobalManager.mapMgr != null)
                GlobalManager.mapMgr.mapDatas.Clear();
            mapDataInfo.Release();
            mapDataInfo = null;
        }
    }

    /// <summary>
    /// Writes the run and the classic map (all floors) to the save folder.
    /// </summary>
    void Save() {
        if (data != null && !string.IsNullOrEmpty(dataPath))
            SaveOrLoad.Save(dataPath, data);
        if (mapDataInfo != null && !string.IsNullOrEmpty(mapPath))
            SaveOrLoad.Save(mapPath, mapDataInfo);
    }

    public void AttachEvents() {
        if (astarMgr == null)
            astarMgr = MonoSingleton<GlobalManager>.Instance.astarMgr;
        // The map is kept here so it can still be saved when MapManager goes first on teardown.
        mapDataInfo = GlobalManager.mapMgr.mapDataInfo;
        mapPath = GlobalManager.mapMgr.path;

        GlobalManager.mapMgr.SetEventListeners((GameObject go) => {
            // enabled is false while a menu, a fight or a floor change owns the input.
            if (!enabled)
                return;
            NodeData nodeData = GlobalManager.mapMgr.nodeDatas[go];
            Node target = astarMgr.map.Get(nodeData.x, nodeData.y);
            Node start = GlobalManager.mover.current;

            if (start != null) {
                List<Node> result = null;
                if (astarMgr.Find(start, target, out result)) {
                    SelectTips(GlobalManager.mapMgr.widgets[target.x, target.y].transform.position, true);
                    GlobalManager.mover.toNextBegin = (Node from, Node to) => {
                        RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Move;
                        RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)MoveController.GetDirection(from, to);
                        GlobalManager.playerAnim.SetState(state, direc);
                    };
                    GlobalManager.mover.toNextEnd = ToNextContinue;
                    GlobalManager.mover.directionChange = (int newDir) => {
                        if (newDir >= 0) {
                            RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)newDir;
                            if (direc != GlobalManager.playerAnim.lastDirec || GlobalManager.playerAnim.lastState != RoleAnimInMap.AnimState.Move) {
                                GlobalManager.playerAnim.SetState(RoleAnimInMap.AnimState.Move, direc);
                            }
                        }
                    };
                    GlobalManager.mover.moveEnd = MoveFinish;
                    GlobalManager.mover.checkFailed = (Node from, Node to) => { };
                    GlobalManager.mover.checkLimits = ToNextAble;
                    GlobalManager.mover.StartMove(result);
                } else {
                    SelectTips(GlobalManager.mapMgr.widgets[target.x, target.y].transform.position, false);
                }
            } else {
                Debug.LogWarning("Raycast Failed ??!!");
            }
        });
    }

    void SelectTips(Vector3 worldPos, bool moveable) {
        if (selectTiper != null)
            selectTiper.Select(worldPos, moveable);
    }

    void UpdateRolePanel() {
        if (roleStatus != null)
            roleStatus.UpdatePanel();
    }

    void MoveFinish() {
        if (ToNextContinue(GlobalManager.mover.current)) {
            RoleAnimInMap anim = GlobalManager.playerAnim;
            if (anim.lastState != RoleAnimInMap.AnimState.Idle)
                anim.SetState(RoleAnimInMap.AnimState.Idle, anim.lastDirec);
        }
    }

    /// <summary>
    /// Handles the tile the hero has just stepped onto: the step is recorded, an item is picked
    /// up, and an entrance starts a floor change (which returns false to stop the walk).
    /// </summary>
    bool ToNextContinue(Node nodeStayIn) {
        if (nodeStayIn == null) {
            Debug.LogError(233);
            return false;
        }
        NodeData nodeData = MapData.current.nodeDatas[nodeStayIn.x, nodeStayIn.y];
        data.lastX = nodeData.x;
        data.lastY = nodeData.y;

        switch (nodeData.typeId) {
            case Def.Item: //道具
                if (nodeData.hashId > 0)
                    PickUp(nodeData);
                break;
            case Def.Entrance: //出入口
                if (EncounterEntrance(nodeData))
                    return false;
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Classic items change the run itself; there is no bag here.
    /// </summary>
    void PickUp(NodeData nodeData) {
        switch (nodeData.hashId) {
            case Def.LanYaoShi:
                data.blue++;
                break;
            case Def.HuangYaoShi:
                data.yellow++;
                break;
            case Def.HongYaoShi:
                data.red++;
                break;
            case Def.HongBaoShi:
                data.atk += 3;
                break;
            case Def.LanBaoShi:
                data.def += 3;
                break;
            case Def.DaShengMingYaoShui:
            case Def.ChaoJiShengMingYaoShui:
            case Def.XiaoShengMingYaoShi:
                ItemProfile profile = null;
                if (MonoSingleton<GlobalManager>.Instance.itemMgr.GetProfile<ItemProfile>(nodeData.hashId, out profile)) {
                    data.hp += profile.rateGet;
                } else {
                    Debug.LogWarning("Not Find Item Profile " + nodeData.hashId);
                }
                break;
            case Def.FeiXie:
                data.shoe++;
                break;
            case Def.ShengGuangShu:
                data.book++;
                break;
            default:
                Debug.LogWarning("Item Not Used In Classic Mode " + nodeData.hashId);
                break;
        }

        GlobalManager.mapMgr.DestroyItemGo(nodeData);
        nodeData.typeId = Def.Empty;
        nodeData.hashId = 0;
        UpdateRolePanel();
    }

    /// <summary>
    /// Decides before each step whether the hero may enter nodeWantTo. Monsters, doors, NPCs and
    /// events never let the step through; a monster the hero beats and a door he has the key for
    /// are cleared, so the next click walks on.
    /// </summary>
    bool ToNextAble(Node nodeStayIn, Node nodeWantTo) {
        NodeData wantTo = MapData.current.nodeDatas[nodeWantTo.x, nodeWantTo.y];

        bool allow = true;

        if (wantTo.hashId > 0) {
            switch (wantTo.typeId) {
                case Def.Monster: //怪物
                    allow = false;
                    MonsterProfile monsterProfile = null;
                    if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(wantTo.hashId, out monsterProfile)) {
                        RoleProfile monsterRP = MonoSingleton<UserManager>.Instance.GetMonsterProfileInDB(monsterProfile.monsterKey);
                        if (monsterRP == null) {
                            Debug.LogWarning(string.Format("RoleProfile In DB Of Monster[{0}], This Key Is Not Find", monsterProfile.monsterKey));
                        } else if (CanWin(monsterRP)) {
                            BattleAccepter(wantTo, monsterRP);
                        }
                    }
                    break;
                case Def.Door: //门
                    allow = false;
                    DoorProfile door = null;
                    if (MonoSingleton<GlobalManager>.Instance.doorMgr.GetProfile<DoorProfile>(wantTo.hashId, out door)) {
                        DoorAccepter(wantTo, door);
                    }
                    break;
                case Def.Npc: //NPC
                case Def.Events: //事件
                    allow = false;
                    break;
                default:
                    break;
            }
        }

        if (!allow) {
            RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Idle;
            RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)MoveController.GetDirection(nodeStayIn, nodeWantTo);
            GlobalManager.playerAnim.SetState(state, direc);
        }
        return allow;
    }

    /// <summary>
    /// The same estimate UIMonsterInfo shows: the hero must get through the monster's defence and
    /// keep more health than the damage expected. It never promises a fight BattleController2
    /// would lose.
    /// </summary>
    bool CanWin(RoleProfile p) {
        if (data.atk <= p.defence)
            return false;
        int dmg = p.damage - data.def;
        if (dmg <= 0)
            dmg = 1;
        int round = data.atk - p.defence;
        int expected = dmg * (p.health / round);
        return data.hp > expected;
    }

    /// <summary>
    /// Input stays locked for the whole fight; BattleController2 clears the tile on the win.
    /// </summary>
    void BattleAccepter(NodeData monsterNd, RoleProfile monsterRP) {
        enabled = false;
        battler.onFinished = () => {
            Node n = astarMgr.map.Get(monsterNd.x, monsterNd.y);
            if (n != null)
                n.penalty = 0;
            UpdateRolePanel();
            enabled = true;
        };
        battler.BeginBattleInMap(monsterRP, monsterNd);
    }

    int GetKeys(DoorType type) {
        switch (type) {
            case DoorType.Blue:
                return data.blue;
            case DoorType.Yellow:
                return data.yellow;
            case DoorType.Red:
                return data.red;
        }
        return 0;
    }

    void UseKeys(DoorType type, int amount) {
        switch (type) {
            case DoorType.Blue:
                data.blue -= amount;
                break;
            case DoorType.Yellow:
                data.yellow -= amount;
                break;
            case DoorType.Red:
                data.red -= amount;
                break;
        }
    }

    /// <summary>
    /// Opens the door when the key counter of its colour holds needKey keys; otherwise nothing
    /// happens and the hero stays.
    /// </summary>
    void DoorAccepter(NodeData nodeData, DoorProfile door) {
        if (GetKeys(door.type) < door.needKey)
            return;

        UseKeys(door.type, door.needKey);
        nodeData.hashId = 0; //清理，防止退回去再开一扇门
        nodeData.typeId = Def.Empty;
        UpdateRolePanel();

        Dictionary<NodeData, GameObject> doors = GlobalManager.mapMgr.doors;
        if (doors.ContainsKey(nodeData)) {
            GameObject doorGo = doors[nodeData];
            doors.Remove(nodeData);

            //播放开门动画, 播放完之后删除门
            UISpriteAnimation doorAnim = doorGo.GetComponent<UISpriteAnimation>();
            if (doorAnim != null) {
                enabled = false;
                doorAnim.ResetToBeginning();
                doorAnim.enabled = true;
                MonoSingleton<GlobalManager>.Instance.PlayFxSound("kaimen_fx");
                doorAnim.SetOnFinished(() => {
                    enabled = true;
                    Destroy(doorGo);
                });
            } else {
                Destroy(doorGo);
            }
        } else {
            Debug.LogError(233);
        }
    }

    /// <summary>
    /// Starts a fade to the map named by toMap, as GameController does. Returns true only when
    /// the switch is under way; input stays off until the fade-out ends.
    /// </summary>
    bool EncounterEntrance(NodeData nodeStayIn) {
        bool switching = false;
        string toMapPath = nodeStayIn.toMap;
        if (toMapPath == string.Empty) {
            Debug.LogWarning(233);
        } else {
            if (GlobalManager.mapMgr.mapDatas.ContainsKey(toMapPath)) {
                MapData connectMap = GlobalManager.mapMgr.mapDatas[toMapPath];
                NodeData bornNd = null;
                if (MapManager.BornPoint(connectMap, nodeStayIn, GlobalManager.mover.lastDirection, out bornNd)) {
                    NodeData entranceNd = connectMap.nodeDatas[nodeStayIn.toX, nodeStayIn.toY];
                    FadeInOut fader = MonoSingleton<FadeInOut>.Instance;
                    fader.onFadeInEnd = () => {
                        SwitchMap(connectMap, bornNd, MoveController.GetDirection(
                                   astarMgr.map.Get(entranceNd.x, entranceNd.y),
                                   astarMgr.map.Get(bornNd.x, bornNd.y)));
                        fader.onFadeOutEnd = () => {
                            enabled = true;
                        };
                        fader.FadeOut();
                    };
                    fader.FadeIn();
                    enabled = false;
                    switching = true;
                } else {
                    Debug.LogWarning(233);
                }
            } else {
                Debug.LogWarning("Not Find Map " + toMapPath);
            }
        }
        return switching;
    }

    /// <summary>
    /// Puts the hero on the born tile of the new floor, records it in the run, unlocks the floor
    /// and saves.
    /// </summary>
    void SwitchMap(MapData toMd, NodeData born, int dir) {
        GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[born.x, born.y].transform.position;

        if (MapData.current != null && !data.unlockFloors.Contains(MapData.current.key))
            data.unlockFloors.Add(MapData.current.key);

        GlobalManager.mapMgr.SwitchToMap(toMd);

        data.lastFloor = toMd.key;
        data.lastX = born.x;
        data.lastY = born.y;
        if (!data.unlockFloors.Contains(toMd.key))
            data.unlockFloors.Add(toMd.key);
        Save();
        UpdateRolePanel();

        if (dir >= 0) {
            RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Idle;
            RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)dir;
            GlobalManager.playerAnim.SetState(state, direc);
        }
    }
}
