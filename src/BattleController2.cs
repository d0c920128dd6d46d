/*
 * Runs a turn-based fight against one map monster, using a clone of the monster's profile and the
 * player's stats in g2.data. BeginBattleInMap shows the monster's model and the battle panel.
 * After timePerTurn seconds it starts PlayerTurn, and PlayerTurn and MonsterTurn then schedule
 * each other through Aho.YieldSeconds until one side's health reaches zero. Win clears the map
 * node, runs the monster's death events, pays rewards and fires onFinished once.
 */
using UnityEngine;

public class BattleController2 : MonoBehaviour {

    public float timePerTurn = 0.3f;

    /// <summary>
    /// Invoked after a win and then set to null, so it must be assigned again for each battle.
    /// </summary>
    public EventDelegate.Callback onFinished;
    
    public GameObject locationLeft;

    private GameController2 g2;

    private RoleProfile monsterRP;

    private BattleMenu2 bm2;

    private NodeData monsterNd;
    private GameObject monsterGo;

    private void Awake() {
        g2 = GetComponent<GameController2>();
        bm2 = GetComponent<BattleMenu2>();
    }

    private void OnDestroy() {
        monsterRP = null;
        if (monsterGo != null) {
            Destroy(monsterGo);
        }
        monsterGo = null;
    }

    public void BeginBattleInMap( RoleProfile monsterRP, NodeData n ) {
        monsterNd = n;
        this.monsterRP = monsterRP.Clone();

        MonsterProfile mp = null;
        if ( GlobalManager.Instance.monsterMgr.GetProfile( n.hashId, out mp ) ) {
            // The model is copied under locationLeft only when the node has a live map object;
            // otherwise the fight runs without one.
            if ( GlobalManager.mapMgr.activeMonsterGo.ContainsKey( n ) ) {
                GameObject go = GlobalManager.mapMgr.activeMonsterGo[n];
                monsterGo = NGUITools.AddChild( locationLeft, go );
                NGUITools.SetLayer( locationLeft, LayerMask.NameToLayer( "SpineUI" ) );
            }
        }
        bm2.Open( true );
        bm2.UpdatePanel( monsterRP );

        Aho.YieldSeconds( this, timePerTurn, PlayerTurn );
    }

    private void PlayerTurn() {
        // Damage is attack minus defence, floored at zero: atk 15 against defence 10 deals 5,
        // while atk 8 against defence 10 deals 0.
        int amount = g2.data.atk - monsterRP.defence;
        if ( amount < 0 ) {
            amount = 0;
        }
        monsterRP.health -= amount;    // 造成攻击伤害
        GlobalManager.Instance.PlayFxSound("knifehit1");    //攻击音效
        // Clamping keeps the panel from showing negative health.
        if ( monsterRP.health < 0 ) {
            monsterRP.health = 0;
        }
        bm2.UpdatePanel( monsterRP );
        // The monster strikes back only if it survived; otherwise the fight ends in Win.
        if ( monsterRP.health > 0 ) {
            Aho.YieldSeconds( this, timePerTurn, MonsterTurn );
        } else {
            Win();
        }
    }

    private void MonsterTurn() {
        // This uses the same formula in reverse, monster damage minus player defence, floored at
        // zero.
        int amount = monsterRP.damage - g2.data.def;
        if ( amount < 0 ) {
            amount = 0;
        }
        g2.data.hp -= amount;
        GlobalManager.Instance.PlayFxSound("knifehit1");    //攻击音效
        if ( g2.data.hp < 0 ) {
            g2.data.hp = 0;
        }
        bm2.UpdatePanel( monsterRP );
        // A player reaching zero health ends the application instead of continuing the loop.
        if ( g2.data.hp > 0 ) {
            Aho.YieldSeconds( this, timePerTurn, PlayerTurn );
        } else {
            Debug.LogWarning( "Can Not Win But Battle Happen ?" );
            Application.Quit();
        }
    }

    private void Win() {
        // The cleanup waits one more turn so the final hit stays visible before the panel closes.
        Aho.YieldSeconds( this, timePerTurn, delegate() {
            if ( monsterGo != null ) {
                Destroy( monsterGo );
            }
            monsterGo = null;
            bm2.Open( false );
            if ( monsterNd != null ) {
                // A node with no entry in activeMonsterGo has no map object to remove.
                GameObject go;
                if ( GlobalManager.mapMgr.activeMonsterGo.TryGetValue( monsterNd, out go ) ) {
                    GlobalManager.mapMgr.activeMonsterGo.Remove( monsterNd );
                    Destroy( go );
                }

                // hashId is saved before the node is reset, because the profile lookup below still
                // needs it.
                int hashId = monsterNd.hashId;
                monsterNd.typeId = Def.Empty;
                monsterNd.hashId = 0;
                MonsterProfile mp;
                bool gameEnd = false;
                if ( GlobalManager.Instance.monsterMgr.GetProfile( hashId, out mp ) ) {
                    for ( int i = 0, max = mp.deadEvent0.Count; i < max; ++i ) {
                        // The deadEvent0 entries receive the node's coordinates, while the
                        // deadEvent1 entries take no arguments.
                        mp.deadEvent0[i].Excute( monsterNd.x, monsterNd.y );
                    }
                    for ( int i = 0, max = mp.deadEvent1.Count; i < max; ++i ) {
                        mp.deadEvent1[i].Excute();
                    }
                    // Defeating the monster keyed "huolong" loads the GameEnd scene, but only
                    // after rewards and onFinished have run.
                    if ( mp.monsterKey == "huolong" ) {
                        gameEnd = true;
                    }
                } else {
                    Debug.LogWarning( "Can Not Find Monster Profile " + hashId );
                }

                // Holding item 1002 doubles experience and holding item 2004 doubles gold, so a
                // buy value of 30 with item 2004 yields 60 gold.
                int expRate = (MonoSingleton<UserManager>.Instance.GetItemNumber( 1002 ) > 0) ? 2 : 1;
                int goldRate = (MonoSingleton<UserManager>.Instance.GetItemNumber( 2004 ) > 0) ? 2 : 1;
                g2.data.glod += monsterRP.buy * goldRate;
                g2.data.exp += monsterRP.experience * expRate;
                if ( onFinished != null ) {
                    onFinished();
                    onFinished = null;
                }
                PlayGameHandler.GetInstance.UpdateMaxValueToScoreLoaded( g2.data.hp, g2.data.atk, g2.data.def );

                if ( gameEnd ) {
                    UILoading.LoadLevel( SceneType.GameEnd );
                }
            } else {
                Debug.LogWarning( "Missing Monster NodeData" );
                Application.Quit();
            }
        } );
    }
}
