/*
 * Turns taps on map tiles into pathfinding moves, checks each step against whatever occupies the
 * next tile, and reacts to the tile the player stops on. AttachEvents installs a tap handler on
 * the map manager. On each tap it runs A* from the mover's current node and hands the mover
 * callbacks: ToNextAble to approve each step, ToNextContinue after each step, and MoveFinish at
 * the end. The component's own enabled flag serves as an input lock. Door prompts, battle prompts,
 * NPC dialogs and map fades set it false and restore it in their close callbacks.
 * refreshAbleMonster records cleared monster tiles so they can be restored before map data is
 * saved.
 */
using UnityEngine;
using System.Collections.Generic;
using AStar;
using System;

/// <summary>
/// The singleton registers itself in Awake; GlobalManager must already exist at that point for
/// astarMgr to be set.
/// </summary>
public class GameController : MonoSingleton<GameController> {

    /// <summary>
    /// Floating HUD text used only when an item tile is reached, and only if both this and the
    /// item's ItemDesc are present.
    /// </summary>
    public HUDTextExample hudTip;
    /// <summary>
    /// Supplies the generic and battle tips, the tap selection marker, the role panel refresh and
    /// the menu buttons that every interaction switches off and back on.
    /// </summary>
    public BaseMenu baseMenu;
    public BattleMenu battleMenu;
    /// <summary>
    /// Shared dialog box. Each use overwrites its onDialogFinished, so only the most recently
    /// started dialog's follow-up runs.
    /// </summary>
    public DialogBox dialogBox;

    /// <summary>
    /// Copied from GlobalManager in Awake and never reassigned. AttachEvents, EncounterEntrance and
    /// the battle win path all dereference it, so it must be non-null before the first tap.
    /// </summary>
    private AStarManager astarMgr;

    private void Awake() {
        base.Register();
        // Sets Mono's reflection-serializer switch for the whole process during Awake, so it is in
        // place before any later save or load.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        // Stays null if GlobalManager has not registered yet when this Awake runs.
        if (MonoSingleton<GlobalManager>.Instance != null && astarMgr == null)
            astarMgr = MonoSingleton<GlobalManager>.Instance.astarMgr;
    }

    /// <summary>
    /// Runs when the scene unloads. It restores killed monsters, then saves the map and user data,
    /// then releases the map data. Saving must come before the release, because the save writes the
    /// same mapDataInfo that is released and nulled afterwards.
    /// </summary>
    private void OnDestroy() {
        // Undoes the clearing done after a battle win. A node killed with hashId 12 was set to
        // Empty and 0, with 12 kept here; this puts it back to Monster with hashId 12, so the
        // saved map contains the monster again.
        foreach (KeyValuePair<NodeData, int> pair in refreshAbleMonster) {
            pair.Key.typeId = Def.Monster;
            pair.Key.hashId = pair.Value;
        }
        refreshAbleMonster.Clear();

        // The save is skipped if either singleton is missing, if UserManager.loadProfileError is
        // set, or if there is no current map data. The cleanup below still runs in those cases.
        if (MonoSingleton<GlobalManager>.Instance != null && MonoSingleton<UserManager>.Instance != null && !UserManager.loadProfileError &&
            GlobalManager.mapMgr != null && GlobalManager.mapMgr.mapDataInfo != null) {
            SaveOrLoad.Save(GlobalManager.mapMgr.path, GlobalManager.mapMgr.mapDataInfo);
            MonoSingleton<UserManager>.Instance.SaveDatas();
        }

        if (GlobalManager.mapMgr != null) {
            GlobalManager.mapMgr.mapDatas.Clear();
            if (GlobalManager.mapMgr.mapDataInfo != null) {
                GlobalManager.mapMgr.mapDataInfo.Release();
            }
            GlobalManager.mapMgr.mapDataInfo = null;
        }
    }

    /// <summary>
    /// Must be called after mapMgr and astarMgr are set. Each call registers a new listener through
    /// SetEventListeners, and the mover callbacks are reassigned on every successful tap.
    /// </summary>
    public void AttachEvents() {
        GlobalManager.mapMgr.SetEventListeners((GameObject go) => {
            if (!enabled)
                return; //已经开启对话框了
            // The tapped GameObject must be a key in nodeDatas; the indexer throws for any other
            // object. Its grid coordinates are then mapped to the A* node with the same x and y.
            NodeData nodeData = GlobalManager.mapMgr.nodeDatas[go];
            Node target = astarMgr.map.Get(nodeData.x, nodeData.y);
            Node start = GlobalManager.mover.current;

            if (start != null) {
                List<Node> result = null;
                // result receives the node path. On failure the marker is shown with false and the
                // mover is left untouched, so a move already in progress keeps its old callbacks.
                if (astarMgr.Find(start, target, out result)) {
                    baseMenu.SelectTips(GlobalManager.mapMgr.widgets[target.x, target.y].transform.position, true);
                    // Before each step, play the move animation facing from the current node
                    // toward the next. GetDirection's int is cast straight to AnimDirec, so both
                    // must use the same numbering.
                    GlobalManager.mover.toNextBegin = (Node from, Node to) => {
                        RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Move;
                        RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)MoveController.GetDirection(from, to);
                        GlobalManager.playerAnim.SetState(state, direc);
                    };
                    // After each step, the reached tile is processed by ToNextContinue: item
                    // pickups, profile encounters and entrances.
                    GlobalManager.mover.toNextEnd = ToNextContinue;
                    // Negative directions are ignored. SetState is only called when the direction
                    // changes or the player is not already moving, so the walk animation is not
                    // restarted on every step.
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
                    // Asked before each step. A false result blocks entry to the next node, and
                    // ToNextAble has already started the monster, door or NPC interaction by then.
                    GlobalManager.mover.checkLimits = ToNextAble;
                    // Callbacks are assigned before StartMove so they are in place for the first
                    // step.
                    GlobalManager.mover.StartMove(result);
                } else {
                    baseMenu.SelectTips(GlobalManager.mapMgr.widgets[target.x, target.y].transform.position, false);
                }
            } else {
                Debug.LogWarning("Raycast Failed ??!!");
            }
        });
    }
    

    /// <summary>
    /// The final tile goes through ToNextContinue again. The player is switched to Idle, keeping
    /// the last direction, only when that returns true. When an entrance has begun a map switch it
    /// returns false, and SwitchMap sets the animation instead.
    /// </summary>
    void MoveFinish() {
        if (ToNextContinue(GlobalManager.mover.current)) {
            RoleAnimInMap anim = GlobalManager.playerAnim;
            if (anim.lastState != RoleAnimInMap.AnimState.Idle)
                anim.SetState(RoleAnimInMap.AnimState.Idle, anim.lastDirec);
        }

    }

    /// <summary>
    /// Handles the tile the player now stands on and returns whether the caller may carry on. It is
    /// false when the node data is missing, when an entrance has started a map switch, or when the
    /// item profile's Encounter says so. Every other case returns true, including items whose
    /// profile lookup fails.
    /// </summary>
    bool ToNextContinue(Node nodeStayIn) {
        NodeData nodeData = MapData.current.nodeDatas[nodeStayIn.x, nodeStayIn.y];
        if (nodeData == null) {
            Debug.LogError(233);
            return false;
        }
        // Only the Item case assigns this. Its null or non-null value later selects between the
        // profile Encounter branch and the entrance branch.
        ProfileManager profileMgr = null;

        switch (nodeData.typeId) {
            case Def.Item: //道具
                profileMgr = MonoSingleton<GlobalManager>.Instance.itemMgr;
                if (profileMgr != null) {
                    ItemProfile profile = null;
                    if (profileMgr.GetProfile<ItemProfile>(nodeData.hashId, out profile)) {
                        ItemDesc desc = profile.GetComponent<ItemDesc>();
                        if (desc != null && hudTip != null) {
                            // The tip is built as the localized k645 text, a space, the localized
                            // item title and a space. Only for the two gem ids is a fixed bonus
                            // string appended; it is literal text, not read from the profile.
                            string tipText = Localization.Get("k645") + " " + Localization.Get(desc.title) + " ";
                            if (nodeData.hashId == Def.HongBaoShi)
                                tipText += "ATK +3";
                            else if (nodeData.hashId == Def.LanBaoShi)
                                tipText += "DEF +3";
                            hudTip.Add(tipText, Color.yellow);
                        }
                    }
                }
                break; //让后续代码通过
            default:
                break;
        }


        // Reached only for items. The same hashId is looked up again as a base Profile, and its
        // Encounter result becomes the return value.
        if (profileMgr != null) {
            Profile profile = null;
            if (profileMgr.GetProfile<Profile>(nodeData.hashId, out profile)) {
                return profile.Encounter(nodeData);
            }
        } else {
            switch (nodeData.typeId) {
                case Def.Entrance: //出入口
                    // A successful entrance means a fade and map switch are now running, so false
                    // is returned.
                    if (EncounterEntrance(nodeData))
                        return false;
                    break;
                default:
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps each monster node cleared after a win to the hashId it had before clearing. Entries are
    /// added in the battle win callback and drained in SwitchMap and OnDestroy. A node cannot be
    /// added twice: it is set to Empty with hashId 0 right after being added, and ToNextAble
    /// ignores hashId 0.
    /// </summary>
    public Dictionary<NodeData, int> refreshAbleMonster = new Dictionary<NodeData, int>();

    /// <summary>
    /// Only called from the fade-in callback of EncounterEntrance. The mover target is placed from
    /// the widget at born's coordinates, read before SwitchToMap replaces the map.
    /// </summary>
    void SwitchMap(MapData toMd, NodeData born, int dir) {
        GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[born.x, born.y].transform.position;

        // Same restore as in OnDestroy. It must run before the save below so the saved map still
        // holds its monsters.
        foreach (KeyValuePair<NodeData, int> pair in refreshAbleMonster) {
            pair.Key.typeId = Def.Monster;
            pair.Key.hashId = pair.Value;
        }
        refreshAbleMonster.Clear();

        if (MonoSingleton<GlobalManager>.Instance != null && MonoSingleton<UserManager>.Instance != null && !UserManager.loadProfileError &&
            GlobalManager.mapMgr != null && GlobalManager.mapMgr.mapDataInfo != null) {
            SaveOrLoad.Save(GlobalManager.mapMgr.path, GlobalManager.mapMgr.mapDataInfo);
            MonoSingleton<UserManager>.Instance.SaveDatas();
        }

        // The map is swapped only after the old one has been saved.
        GlobalManager.mapMgr.SwitchToMap(toMd);

        RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Idle;
        // dir comes from GetDirection between the entrance and born nodes, so the player faces
        // away from the entrance after arriving.
        RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)dir;
        GlobalManager.playerAnim.SetState(state, direc);
    }

    /// <summary>
    /// Decides whether the player may step from nodeStayIn into nodeWantTo. Only nodes with hashId
    /// above 0 are examined, so tiles cleared to 0 always pass. Doors and NPCs always block.
    /// Monsters and battle-trigger events block when the monster's Encounter returns false, and
    /// then start the dialog or battle prompt. Any block turns the player to face the blocked tile
    /// in Idle.
    /// </summary>
    bool ToNextAble(Node nodeStayIn, Node nodeWantTo) {
        NodeData wantTo = MapData.current.nodeDatas[nodeWantTo.x, nodeWantTo.y];
        NodeData nodeStayInData = MapData.current.nodeDatas[nodeStayIn.x, nodeStayIn.y];

        bool allow = true;

        if (wantTo.hashId > 0) {
            switch (wantTo.typeId) {
                case Def.Events:
                    ProfileManager profileMgr = MonoSingleton<GlobalManager>.Instance.eventMgr;
                    if (profileMgr != null) {
                        EventProfile profile = null;
                        if (profileMgr.GetProfile<EventProfile>(wantTo.hashId, out profile)) {
                            switch (profile.eventType) {
                                case EventProfile.EType.BattleTrigger:
                                    // A battle-trigger event points at a monster on another tile
                                    // through toX and toY. The monster's node, not the event's
                                    // node, is passed to Encounter and to the battle, so winning
                                    // clears the monster's tile.
                                    NodeData idFromNodeData = MapData.current.nodeDatas[wantTo.toX, wantTo.toY];
                                    if (idFromNodeData.typeId == Def.Monster) {
                                        MonsterProfile monsterProfile = null;
                                        if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(idFromNodeData.hashId, out monsterProfile)) {
                                            allow = monsterProfile.Encounter(nodeStayInData, idFromNodeData);
                                            if (!allow) {
                                                BattleAccepter(idFromNodeData, monsterProfile);
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case Def.Monster:
                    MonsterProfile monster = null;
                    if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(wantTo.hashId, out monster)) {
                        allow = monster.Encounter(nodeStayInData, wantTo);
                        if (!allow) {
                            // Picks the opening dialog. dialogId becomes battleDialogs.begin only
                            // if that dialog exists, is a story dialog and is not finished yet.
                            // For example, if the begin story has already been played, dialogId
                            // stays 0 and the normal dialog path is used.
                            MonsterStoryDialogs battleDialogs = monster.battleDialogs;
                            int dialogId = 0;
                            if (MonsterStoryDialogs.HasDialog(battleDialogs.begin)) {
                                DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(battleDialogs.begin);
                                if (di != null) {
                                    if (di.isStoryDialog) {
                                        if (!di.isFinishedStory)
                                            dialogId = battleDialogs.begin;
                                    } else {
                                        Debug.LogError(233);
                                    }
                                } else {
                                    Debug.LogError(233);
                                }
                            }

                            // With no pending story dialog, an existing normal dialog plays first
                            // and the battle prompt follows it. With no normal dialog at all, the
                            // prompt opens at once.
                            if (dialogId <= 0) {
                                if (MonsterStoryDialogs.HasDialog(monster.normalDialogId)) {
                                    DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(monster.normalDialogId);
                                    if (di != null) {
                                        if (!di.isStoryDialog) {
                                            //普通对话, 播放完之后进入战斗
                                            dialogBox.onDialogFinished = () => {
                                                BattleAccepter(wantTo, monster);
                                            };
                                            dialogBox.Begin(di);
                                            // This path leaves enabled as it is while the dialog
                                            // runs. BattleAccepter sets it false when the dialog
                                            // finishes.
                                            baseMenu.SetBtnsActive(false);
                                        } else {
                                            Debug.LogError(233);
                                        }
                                    } else {
                                        Debug.LogError(233);
                                    }
                                } else {
                                    BattleAccepter(wantTo, monster);
                                }

                            } else {
                                //剧情对话, 剧情完成之后进入战斗
                                DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                                if (di != null) {
                                    if (di.isStoryDialog) {
                                        dialogBox.onDialogFinished = () => {
                                            // The story dialog's finish handler runs before the
                                            // battle prompt, in the same order as the other story
                                            // dialogs here.
                                            di.OnFinished();
                                            BattleAccepter(wantTo, monster);
                                        };
                                        dialogBox.Begin(di);
                                        baseMenu.SetBtnsActive(false);
                                    } else {
                                        Debug.LogError(233);
                                    }
                                } else {
                                    Debug.LogError(233);
                                }
                            }
                        }
                    }
                    break;
                case Def.Door: //门
                    DoorProfile door = null;
                    if (MonoSingleton<GlobalManager>.Instance.doorMgr.GetProfile<DoorProfile>(wantTo.hashId, out door)) {
                        // Encounter decides which prompt appears: the open offer when it returns
                        // true, the locked tip otherwise. Either way the step is blocked below.
                        if (door.Encounter(nodeStayInData, wantTo))
                            DoorAccepter(wantTo, door.needKey);
                        else {
                            DoorTiper(door.needKey);
                        }
                        allow = false; //都不能通过
                    }
                    break;

                case Def.Npc: //NPC
                    NPCProfile npc = null;
                    if (MonoSingleton<GlobalManager>.Instance.npcMgr.GetProfile<NPCProfile>(wantTo.hashId, out npc)) {
                        allow = false; //都不能通过
                        switch (npc.tiggerType) {
                            case NPCTriggerType.Dialog:
                                // Starts from the NPC's story dialog. If that dialog has a
                                // non-empty missionKey whose user pref is above 0, the normal
                                // dialog is used instead. For example, a pref value of 1 switches
                                // to normalDialogId. A chosen id of 0 or less only logs.
                                int dialogId = npc.storyDialogId;
                                if (dialogId > 0) {
                                    DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                                    if (di != null) {
                                        bool toStoryDialog = true;
                                        if (!string.IsNullOrEmpty(di.missionKey) && MonoSingleton<UserManager>.Instance.userPrefs.GetInt(di.missionKey) > 0) {
                                            toStoryDialog = false;
                                        }
                                        if (!toStoryDialog)
                                            dialogId = npc.normalDialogId;
                                        if (dialogId > 0) {
                                            // di is reloaded for the chosen id before the closure
                                            // captures it, so OnFinished runs on the dialog that
                                            // was actually shown.
                                            di = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                                            if (di != null) {
                                                dialogBox.onDialogFinished = () => {
                                                    di.OnFinished();
                                                    baseMenu.SetBtnsActive(true);
                                                    enabled = true;
                                                };
                                                dialogBox.Begin(di);
                                                baseMenu.SetBtnsActive(false);
                                                // Taps are ignored until the dialog finishes; the
                                                // finish callback sets enabled and the buttons back
                                                // on.
                                                enabled = false;
                                            } else {
                                                Debug.LogError(string.Format("toStoryDialog = {0}, dialogId = {1}", toStoryDialog, dialogId));
                                            }
                                        } else {
                                            Debug.LogError(string.Format("toStoryDialog = {0}, dialogId = {1}", toStoryDialog, dialogId));
                                        }
                                    } else {
                                        Debug.LogError(string.Format("dialogId = {0}", dialogId));
                                    }

                                } else {
                                    Debug.LogError(string.Format("dialogId = {0}", dialogId));
                                }
                                break;
                            case NPCTriggerType.Battle:
                                break;
                            case NPCTriggerType.Mission:
                                break;
                            case NPCTriggerType.Transmission: //传送
                                break;
                            case NPCTriggerType.Shop: //商店
                                break;
                            case NPCTriggerType.Other:
                                break;
                            default:
                                Debug.LogWarning(233); //NPC's trigger type is missing , Do You Forget setup ?
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // A blocked step leaves the player facing the tile that blocked it instead of in the walk
        // animation.
        if (!allow) {
            RoleAnimInMap.AnimState state = RoleAnimInMap.AnimState.Idle;
            RoleAnimInMap.AnimDirec direc = (RoleAnimInMap.AnimDirec)MoveController.GetDirection(nodeStayIn, nodeWantTo);
            GlobalManager.playerAnim.SetState(state, direc);
        }
        return allow;
    }

    /// <summary>
    /// Locks input and shows a cancel-only tip with localized texts. Input and buttons come back
    /// only after the tip's close animation has finished.
    /// </summary>
    void DoorTiper(int needKey) {
        enabled = false;
        GenericTip tip = baseMenu.genericTip;
        tip.SetType(Localization.Get("k596"), Localization.Get("k629"), GenericTip.TipType.Cancel);
        tip.onCancel = () => {
            // Open(false) returns the object whose onCloseFinished is set, so re-enabling waits
            // for the close to complete.
            tip.Open(false).onCloseFinished = () => {
                enabled = true;
                baseMenu.SetBtnsActive(true);
            };
        };
        tip.Open(true);
        baseMenu.SetBtnsActive(false);
    }

    /// <summary>
    /// Locks input and offers to open the door. Accepting waits for the tip to close, then takes
    /// needKey units of the item whose id equals the door node's hashId. It then removes and
    /// animates the door object and clears the node. Cancelling only restores input.
    /// </summary>
    void DoorAccepter(NodeData nodeData, int needKey) {
        enabled = false;
        GenericTip tip = baseMenu.genericTip;
        tip.SetType(Localization.Get("k596"), Localization.Get("k631"), GenericTip.TipType.CancelOrAccept);
        tip.onCancel = () => {
            tip.Open(false).onCloseFinished = () => {
                enabled = true;
                baseMenu.SetBtnsActive(true);
            };
        };
        tip.onAccept = () => {
            tip.Open(false).onCloseFinished = () => {
                // The count change is negative, so needKey 1 lowers the item count by one.
                MonoSingleton<UserManager>.Instance.UpdateItemNumber(nodeData.hashId, -needKey);
                baseMenu.UpdateRolePanel();
                Dictionary<NodeData, GameObject> doors = GlobalManager.mapMgr.doors;
                // The door object is taken out of mapMgr.doors before it is destroyed, so the map
                // manager no longer holds a reference to it.
                if (doors.ContainsKey(nodeData)) {
                    GameObject doorGo = doors[nodeData];
                    doors.Remove(nodeData);

                    //播放开门动画, 播放完之后删除门
                    UISpriteAnimation doorAnim = doorGo.GetComponent<UISpriteAnimation>();
                    // Runs when the open animation finishes, or at once if the door has no
                    // UISpriteAnimation. Input returns and the door object is destroyed.
                    EventDelegate.Callback toClose = () => {
                        enabled = true;
                        baseMenu.SetBtnsActive(true);
                        Destroy(doorGo);
                    };
                    if (doorAnim != null) {
                        // Rewinding before enabling makes the open animation start from its first
                        // frame even if it has played before.
                        doorAnim.ResetToBeginning();
                        doorAnim.enabled = true;
                        MonoSingleton<GlobalManager>.Instance.PlayFxSound("kaimen_fx");
                        doorAnim.SetOnFinished(toClose);
                    } else {
                        toClose();
                    }

                } else {
                    Debug.LogError(233);
                }
                nodeData.hashId = 0; //清理，防止退回去再开一扇门
                nodeData.typeId = Def.Empty;
            };
        };
        tip.Open(true);
        baseMenu.SetBtnsActive(false);
    }

    /// <summary>
    /// Returns true only when a map switch has actually started. That requires a non-empty toMap
    /// already loaded in mapDatas and a born node found by BornPoint. Each failure logs a warning
    /// and returns false, leaving input untouched.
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
                // The born node depends on the direction of the last move into the entrance.
                if (MapManager.BornPoint(connectMap, nodeStayIn, GlobalManager.mover.lastDirection, out bornNd)) {
                    NodeData entranceNd = connectMap.nodeDatas[nodeStayIn.toX, nodeStayIn.toY];
                    //需要等地图切换完成之后设置......
                    FadeInOut fader = MonoSingleton<FadeInOut>.Instance;
                    fader.onFadeInEnd = () => {
                        // GetDirection's arguments are evaluated before SwitchMap runs, from the
                        // A* nodes at the entrance's target coordinates and the born coordinates.
                        SwitchMap(connectMap, bornNd, MoveController.GetDirection(
                                   astarMgr.map.Get(entranceNd.x, entranceNd.y),
                                   astarMgr.map.Get(bornNd.x, bornNd.y)));
                        // The fade-out handler is installed only after the map has switched, so
                        // input returns once the new map is visible.
                        fader.onFadeOutEnd = () => {
                            enabled = true;
                            baseMenu.SetBtnsActive(true);
                        };
                        fader.FadeOut();
                    };
                    baseMenu.SetBtnsActive(false);
                    // Buttons are disabled and enabled set false in the same call as FadeIn. The
                    // map switch itself waits for onFadeInEnd.
                    fader.FadeIn();
                    enabled = false;
                    switching = true;
                } else {
                    Debug.LogWarning(233);
                }
            } else {
                Debug.LogWarning(233);
            }
        }
        return switching;
    }

    /// <summary>
    /// Locks input and opens a battle prompt. If the player's health is 0 or less, a cancel-only
    /// notice appears and no battle can start. Otherwise the battle tip shows the monster's
    /// database stats, and accepting starts a room battle whose result is handled by the callbacks
    /// below. Cancelling either tip restores input after it closes.
    /// </summary>
    void BattleAccepter(NodeData monsterNd, MonsterProfile monsterProfile) {
        enabled = false;
        GenericTip tip = null;
        RoleProfile selfProfile = MonoSingleton<UserManager>.Instance.GetRoleProfile();
        BattleController battler = MonoSingleton<BattleController>.Instance;
        if (selfProfile.health <= 0) {
            tip = baseMenu.genericTip;
            tip.SetType(Localization.Get("k596"), Localization.Get("k632"), GenericTip.TipType.Cancel);
        } else {
            tip = baseMenu.battleTip;
            RoleProfile monsterProfileInDB = MonoSingleton<UserManager>.Instance.GetMonsterProfileInDB(monsterProfile.monsterKey);
            // If no database entry exists, no stats are written and no accept handler is installed
            // here. The tip is still opened with the cancel handler set below.
            if (monsterProfileInDB == null) {
                Debug.LogWarning(string.Format("RoleProfile In DB Of Monster[{0}], This Key Is Not Find", monsterProfile.monsterKey));
            } else {
                // Three lines of localized label, a colon and a value, holding the monster's
                // health, damage and defence.
                string content = Localization.Get("k201") + ":" + monsterProfileInDB.health + "\n"
                    + Localization.Get("k199") + ":" + monsterProfileInDB.damage + "\n"
                    + Localization.Get("k202") + ":" + monsterProfileInDB.defence + "";
                // battleTip is declared as a GenericTip; it holds a BattleTip.
                BattleTip bTip = (BattleTip)tip;
                bTip.SetType(content, monsterProfile.monsterKey);
                tip.onAccept = () => {
                    tip.Open(false).onCloseFinished = () => {
                        // The finish handler is registered before BeginInRoom, so it is in place
                        // whenever the battle reports its result.
                        battler.SetOnFinished((bool isWin) => {
                            BaseMenu.PlayBGMInMap();
                            if (isWin) {
                                // The win is applied only if the monster's GameObject is still
                                // registered. Otherwise only an error is logged and input stays
                                // locked.
                                if (GlobalManager.mapMgr.activeMonsterGo.ContainsKey(monsterNd)) {
                                    MonsterStoryDialogs storyDialogs = monsterProfile.battleDialogs;

                                    // Applies a win. It destroys the monster object, records the
                                    // node's hashId for later restoration, updates counters and
                                    // achievements, and clears the tile. Finally it resumes play
                                    // or leaves the map if the stage is cleared.
                                    EventDelegate.Callback cb = () => {
                                        GameObject monsterGo = GlobalManager.mapMgr.activeMonsterGo[monsterNd];
                                        GlobalManager.mapMgr.activeMonsterGo.Remove(monsterNd);
                                        Destroy(monsterGo); //删除已经击杀的怪物
                                        // This must come before hashId is zeroed below. For
                                        // example, hashId 12 is stored here and the node then
                                        // becomes Empty with 0.
                                        refreshAbleMonster.Add(monsterNd, monsterNd.hashId);

                                        //检测已经击杀的怪物是否达成相应的成就
                                        int beenKill = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("monster");
                                        beenKill++;
                                        MonoSingleton<UserManager>.Instance.userPrefs.SetInt("monster", beenKill);
                                        // The cases match exact counts, so each achievement fires
                                        // when the counter reaches that value. For example, going
                                        // from 9 to 10 reports KILL_10 with progress 100 and sets
                                        // its PlayerPrefs flag if absent.
                                        switch (beenKill) {
                                            case 10:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_10", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_10"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_10", 1);
                                                break;
                                            case 20:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_20", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_20"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_20", 1);
                                                break;
                                            case 50:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_50", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_50"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_50", 1);
                                                break;
                                            case 80:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_80", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_80"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_80", 1);
                                                break;
                                            case 100:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_100", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_100"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_100", 1);
                                                break;
                                            case 150:
                                                PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_KILL_150", 100d);
                                                if (!PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_150"))
                                                    PlayerPrefs.SetInt("ACHIEVEMENT_ID_KILL_150", 1);
                                                break;
                                        }

                                        // Incremented on every won battle, whatever the kill
                                        // count.
                                        int stageClearTimes = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("stageClearTimes");
                                        MonoSingleton<UserManager>.Instance.userPrefs.SetInt("stageClearTimes", stageClearTimes + 1);

                                        monsterNd.hashId = 0; //清除数据,防止再次触发
                                        monsterNd.typeId = Def.Empty;
                                        // The A* node for this tile has its penalty reset to 0, so
                                        // paths are no longer weighted by the removed monster.
                                        astarMgr.map.Get(monsterNd.x, monsterNd.y).penalty = 0;

                                        // On a stage clear, input is not re-enabled. The game goes
                                        // to the main menu, or to the GameEnd scene when the
                                        // battle's bossName is "leilong".
                                        if (!BattleResult.stageClear) {
                                            baseMenu.SetBtnsActive(true);
                                            enabled = true;
                                        } else {
                                            if (battler.bossName != "leilong") {
                                                baseMenu.LoadToMainMenu();
                                            } else {
                                                UILoading.LoadLevel(SceneType.GameEnd);
                                            }
                                        }
                                        // Reset runs after stageClear has been read, on both
                                        // branches.
                                        BattleResult.Reset();
                                    };

                                    // A happy-end story dialog plays once, before cb. In every
                                    // other case, including a missing or non-story dialog, cb runs
                                    // straight away, with a warning for those two cases.
                                    if (storyDialogs != null && MonsterStoryDialogs.HasDialog(storyDialogs.happyEnd)) {
                                        DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(storyDialogs.happyEnd);
                                        if (di != null) {
                                            if (di.isStoryDialog) {
                                                if (!di.isFinishedStory) { //剧情对话
                                                    dialogBox.onDialogFinished = () => {
                                                        di.OnFinished();
                                                        cb();
                                                    };
                                                    dialogBox.Begin(di);
                                                } else {
                                                    cb();
                                                }
                                            } else {
                                                Debug.LogWarning(233);
                                                cb();
                                            }
                                        } else {
                                            Debug.LogWarning(233);
                                            cb();
                                        }
                                    } else {
                                        cb();
                                    }

                                } else {
                                    Debug.LogError(233);
                                }

                            } else {
                                MonsterStoryDialogs storyDialogs = monsterProfile.battleDialogs;
                                // Handles a loss. If the player holds at least one
                                // ChongShengShiZiJia, a prompt offers to use it. Accepting uses
                                // and decrements the item, then restores input after the close.
                                // Declining, or holding none, loads the main menu.
                                EventDelegate.Callback chongShengShiZiJiaUseCheck = () => {
                                    int zijia = MonoSingleton<UserManager>.Instance.GetItemNumber(Def.ChongShengShiZiJia);
                                    if (zijia > 0) {
                                        GenericTip gTip = baseMenu.genericTip;
                                        gTip.SetType(Localization.Get("k596"), Localization.Get("k633"), GenericTip.TipType.CancelOrAccept);
                                        gTip.onAccept = () => {
                                            MonoSingleton<UserManager>.Instance.UseItem("ChongShengShiZiJia");
                                            MonoSingleton<UserManager>.Instance.UpdateItemNumber(Def.ChongShengShiZiJia, -1);
                                            // The close handler is set before Open(false), so it
                                            // is in place before the close can finish.
                                            gTip.onCloseFinished = () => {
                                                enabled = true;
                                                baseMenu.SetBtnsActive(true);
                                            };
                                            gTip.Open(false);
                                            baseMenu.UpdateRolePanel();
                                        };
                                        gTip.onCancel = () => {
                                            gTip.onCloseFinished = () => {
                                                baseMenu.LoadToMainMenu();
                                            };
                                            gTip.Open(false);
                                        };
                                        gTip.Open(true);
                                    } else {
                                        baseMenu.LoadToMainMenu();
                                    }
                                };
                                // The bad-end story dialog follows the same rule as the happy end:
                                // it plays once, and the item check always runs after it or in its
                                // place.
                                if (storyDialogs != null && MonsterStoryDialogs.HasDialog(storyDialogs.badEnd)) {
                                    DialogItem di = MonoSingleton<GlobalManager>.Instance.GetDialog(storyDialogs.badEnd);
                                    if (di != null) {
                                        if (di.isStoryDialog) {
                                            if (!di.isFinishedStory) { //剧情对话
                                                dialogBox.onDialogFinished = () => {
                                                    di.OnFinished();
                                                    chongShengShiZiJiaUseCheck();
                                                };
                                                dialogBox.Begin(di);
                                            } else {
                                                chongShengShiZiJiaUseCheck();
                                            }
                                        } else {
                                            Debug.LogWarning(233);
                                            chongShengShiZiJiaUseCheck();
                                        }
                                    } else {
                                        Debug.LogWarning(233);
                                        chongShengShiZiJiaUseCheck();
                                    }
                                } else {
                                    chongShengShiZiJiaUseCheck();
                                }
                            }
                        });

                        // Only Room mode starts a battle. It increments the battleTimes pref and
                        // switches to battle music. Any other mode logs an error and leaves input
                        // locked.
                        if (battler.mode == BattleMode.Room) {
                            int battleTimes = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("battleTimes");
                            MonoSingleton<UserManager>.Instance.userPrefs.SetInt("battleTimes", battleTimes + 1);
                            battler.BeginInRoom(monsterProfile);
                            BaseMenu.PlayBattleBGM();
                        } else {
                            Debug.LogError(233);
                        }
                    };
                };
            }
        }
        // Runs for both tips, including the low-health notice and the case with no database entry.
        baseMenu.SetBtnsActive(false);
        // Set after the branch, so the same restore-on-close cancel handler applies to whichever
        // tip was chosen.
        tip.onCancel = () => {
            tip.Open(false).onCloseFinished = () => {
                enabled = true;
                baseMenu.SetBtnsActive(true);
            };
        };
        tip.Open(true);
    }
}

/// <summary>
/// Plain serializable record of field values. The two collection-like fields start as an empty
/// string and an empty list, so neither is null on a fresh instance.
/// </summary>
[Serializable]
public class ClassicModeData {
    public int lastX;
    public int lastY;
    public int lv;
    public int hp;
    public int atk;
    public int def;
    public int exp;
    public int glod;
    public int red;
    public int blue;
    public int yellow;
    public int shoe;
    public int book;
    public string lastFloor = string.Empty;
    /// <summary>
    /// Initialized at construction, so callers can add entries without first checking for null.
    /// </summary>
    public List<string> unlockFloors = new List<string>();
}
