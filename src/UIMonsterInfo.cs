/*
 * Shows a monster's stats with a preview model and an estimate of the health the hero would lose
 * fighting it, and hides the panel when given no monster.
 */
using UnityEngine;

public class UIMonsterInfo : MonoBehaviour
{
    public UILabel labName;
    public UILabel labAtk;
    public UILabel labGlod;
    public UILabel labDown;
    public UILabel labHp;
    public UILabel labDef;
    public UILabel labExp;

    public GameObject location;

    [HideInInspector()]
    public GameObject monsterGo;

    void OnDestroy()
    {
        monsterGo = null;
    }

    public void UpdatePanel(Role monster, ClassicModeData d, GameObject prefab)
    {
        gameObject.SetActive(monster != null);
        if (!gameObject.activeSelf)
        {
            return;
        }
        var p = monster.profileList[0];

        // The previous preview is destroyed first, so only one model sits under location at a
        // time.
        if (monsterGo != null)
        {
            Destroy(monsterGo);
        }
        monsterGo = NGUITools.AddChild(location, prefab);
        NGUITools.SetLayer(monsterGo, LayerMask.NameToLayer("SpineUI"));

        labName.text = Localization.Get(monster.nameKey);
        labAtk.text = p.damage.ToString();
        labGlod.text = p.buy.ToString();
        labHp.text = p.health.ToString();
        labDef.text = p.defence.ToString();
        labExp.text = p.experience.ToString();

        var show = d.atk > p.defence;
        var dmg = p.damage - d.def;
        if(dmg <= 0)
        {
            dmg = 1;
        }

        var round = d.atk - p.defence;
        if (round <= 0)
        {
            round = 1;
        }

        // Example: monster damage 20 against hero def 5 gives 15 per hit, and hero atk 30 against
        // monster defence 10 gives 20, so 100 health / 20 = 5 and expected is 75. The figure is
        // shown only if the hero's attack beats the monster's defence and the hero's hp exceeds
        // it; otherwise the label shows "???".
        var expected = dmg * (p.health / round);
        if(show && d.hp <= expected)
        {
            show = false;
        }

        if(show)//没有超过英雄血量
        {
            labDown.text = expected.ToString();
            
        }
        else
        {
            labDown.text = "???";
        }
    }
}
