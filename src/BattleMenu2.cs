using UnityEngine;

/// <summary>
/// The in-map battle panel of classic mode: the monster's and the hero's health, as numbers and
/// bars. It sits on the GameObject of GameController2, so it shows and hides rootGo only.
/// </summary>
public class BattleMenu2 : MonoBehaviour
{
    public GameObject rootGo;
    public UILabel labMonsterHp;
    public UILabel labHeroHp;
    public UISprite spMonsterHp;
    public UISprite spHeroHp;

    GameController2 g2;
    int monsterMaxHp;
    int heroMaxHp;

    void Awake()
    {
        g2 = GetComponent<GameController2>();
    }

    /// <summary>
    /// Opening starts a new fight, so the bars measure from the health shown first.
    /// </summary>
    public void Open(bool open)
    {
        if (open)
        {
            monsterMaxHp = 0;
            heroMaxHp = 0;
        }
        rootGo.SetActive(open);
    }

    /// <summary>
    /// Shows the monster given and the hero's current health from the run.
    /// </summary>
    public void UpdatePanel(RoleProfile monster)
    {
        int heroHp = g2.data.hp;
        if (monster.health > monsterMaxHp)
        {
            monsterMaxHp = monster.health;
        }
        if (heroHp > heroMaxHp)
        {
            heroMaxHp = heroHp;
        }

        labMonsterHp.text = monster.health.ToString();
        labHeroHp.text = heroHp.ToString();
        if (spMonsterHp != null)
        {
            spMonsterHp.fillAmount = monsterMaxHp > 0 ? 1f * monster.health / monsterMaxHp : 0f;
        }
        if (spHeroHp != null)
        {
            spHeroHp.fillAmount = heroMaxHp > 0 ? 1f * heroHp / heroMaxHp : 0f;
        }
    }
}
