using UnityEngine;

public static partial class MenuScenes
{
    /// <summary>Role prices, by role index: the first role is owned; gold for the second, diamonds for the third.</summary>
    public static readonly int[] RolePayTypes = new[] { 0, 0, 1 };
    public static readonly int[] RolePayPrices = new[] { 0, 300, 50 };

    /// <summary>
    /// The role menu (MainMenu and StoryMode hold one): the object "RoleMenu" holds RoleMenu with
    /// SkillListMenu, EquipExtract and EquipIntensify beside it. Its rootGo (shown while open) holds
    /// the role's stats, the role switch, the worn pieces, the buttons and the bag; beside rootGo sit
    /// the skill list panel, the equipment tip, the generic prompt, the floating text and the
    /// extract and upgrade screens.
    /// </summary>
    public static RoleMenu BuildRoleMenu(GameObject parent)
    {
        GameObject go = Ui.Go("RoleMenu", parent);
        RoleMenu menu = go.AddComponent<RoleMenu>();
        SkillListMenu skills = go.AddComponent<SkillListMenu>();
        EquipExtract extract = go.AddComponent<EquipExtract>();
        EquipIntensify intensify = go.AddComponent<EquipIntensify>();

        GameObject root = Ui.Go("rootGo", go);
        menu.rootGo = root;
        menu.btnBack = Button("btnBack", root, -560f, 320f, null);

        // Header: the previewed role.
        menu.labName = Label("labName", root, -300f, 300f);
        menu.labLv = Label("labLv", root, -300f, 270f);
        menu.labHp = Label("labHp", root, -300f, 240f);
        menu.labAtk = Label("labAtk", root, -300f, 210f);
        menu.labDef = Label("labDef", root, -300f, 180f);
        menu.labExp = Label("labExp", root, -300f, 150f);

        menu.btnShangChang = Button("btnShangChang", root, -300f, 110f, null);
        menu.spShangChang = menu.btnShangChang.GetComponent<UISprite>();
        menu.labShangChang = Ui.Label("labShangChang", menu.btnShangChang);
        menu.spNameShangChang = "btnSelect";
        menu.spNameYiShangChang = "btnSelected";
        menu.payTypes = (int[])RolePayTypes.Clone();
        menu.payPrieces = (int[])RolePayPrices.Clone();

        // The worn pieces.
        menu.uiHead = EquipmentSlot("uiHead", root);
        menu.uiHead.transform.localPosition = new Vector3(-450f, 60f, 0f);
        menu.uiWeapon = EquipmentSlot("uiWeapon", root);
        menu.uiWeapon.transform.localPosition = new Vector3(-300f, 60f, 0f);
        menu.uiCuirass = EquipmentSlot("uiCuirass", root);
        menu.uiCuirass.transform.localPosition = new Vector3(-150f, 60f, 0f);

        // The role model and the buttons that step through the roles.
        menu.rolePivot = Ui.Go("rolePivot", root).transform;
        menu.rolePivot.localPosition = new Vector3(-300f, 0f, 0f);
        menu.btnLeft = Button("btnLeft", root, -450f, -20f, null);
        menu.btnRight = Button("btnRight", root, -150f, -20f, null);

        menu.btnSkill = Button("btnSkill", root, -450f, -60f, "Skills");
        menu.btnExtract = Button("btnExtract", root, -300f, -60f, "Extract");
        menu.btnintensify = Button("btnintensify", root, -150f, -60f, "Upgrade");
        menu.posToWhenSkillListOpen = Ui.Go("posToWhenSkillListOpen", root).transform;
        menu.posToWhenSkillListOpen.localPosition = new Vector3(-200f, 0f, 0f);

        // The bag: equipment and item tabs.
        menu.btnToEquip = Button("btnToEquip", root, 100f, -100f, "Equipment");
        menu.btnToItem = Button("btnToItem", root, 250f, -100f, "Items");
        UISprite frame = Ui.Sprite("spBagFrame", root);
        frame.transform.localPosition = new Vector3(175f, -300f, 0f);
        menu.btnsInBagTop.Add(menu.btnToEquip.GetComponent<UISprite>());
        menu.btnsInBagTop.Add(menu.btnToItem.GetComponent<UISprite>());
        menu.btnsInBagTop.Add(frame);
        menu.depthOrder0.AddRange(new[] { 3, 1, 2 });
        menu.depthOrder1.AddRange(new[] { 1, 3, 2 });

        menu.pnlEquipInBag = Ui.Go("pnlEquipInBag", root);
        menu.pnlEquipInBag.transform.localPosition = new Vector3(175f, -150f, 0f);
        menu.uiEquipmentsScrollView = Ui.Add<UIScrollView>("svEquipInBag", menu.pnlEquipInBag);
        menu.uiEquipmentsTable = Ui.Add<UITable>("tabEquipInBag", menu.uiEquipmentsScrollView.gameObject);
        menu.uiEquipmentPrefab = EquipmentSlot("UIEquipment", null, true);
        menu.uiEquipmentsTableSize = 8;

        menu.pnlItemInBag = Ui.Go("pnlItemInBag", root);
        menu.pnlItemInBag.transform.localPosition = new Vector3(175f, -150f, 0f);
        menu.svItemInBag = Ui.Add<UIScrollView>("svItemInBag", menu.pnlItemInBag);
        menu.tabItemInBag = Ui.Add<UITable>("tabItemInBag", menu.svItemInBag.gameObject);
        menu.itemInBagPrefab = ItemSlot();
        menu.uiItemsTableSize = 8;

        // Beside rootGo: the skill list that slides in.
        skills.pnlGo = Ui.Go("pnlSkill", go);
        skills.hidePos = new Vector3(900f, 0f, 0f);
        skills.showPos = new Vector3(350f, 0f, 0f);
        skills.pnlGo.transform.localPosition = skills.hidePos;
        skills.sv = Ui.Add<UIScrollView>("svSkill", skills.pnlGo);
        skills.labSkills = Ui.Label("labSkills", skills.sv.gameObject);
        skills.duration = 0.3f;
        skills.pnlGo.SetActive(false);

        // The equipment tip.
        UIEquipmentTip tip = Ui.Add<UIEquipmentTip>("UIEquipmentTip", go);
        tip.transform.localPosition = new Vector3(0f, 0f, -100f);
        tip.rootGo = Ui.Go("rootGo", tip.gameObject);
        tip.icon = Ui.Sprite("icon", tip.rootGo);
        tip.icon.transform.localPosition = new Vector3(-150f, 150f, 0f);
        tip.labInfo = Label("labInfo", tip.rootGo, 0f, 150f);
        tip.description = Label("description", tip.rootGo, 0f, 50f);
        tip.btnBack = Button("btnBack", tip.rootGo, -200f, -100f, "Back");
        tip.btnSell = Button("btnSell", tip.rootGo, -70f, -100f, "Sell");
        tip.btnEquip = Button("btnEquip", tip.rootGo, 70f, -100f, "Equip");
        tip.btnUnEquip = Button("btnUnEquip", tip.rootGo, 200f, -100f, "Unequip");
        tip.rateText = new[] { "Normal", "Good", "High", "Super" };

        // The prompt for buying roles and selling pieces.
        GenericTip prompt = Ui.Add<GenericTip>("GenericTip", go);
        prompt.transform.localPosition = new Vector3(0f, 0f, -200f);
        FillTip(prompt, Ui.Go("rootGo", prompt.gameObject));

        // Floating text (the red hint on a locked role).
        GameObject hud = Ui.Go("HUDText", go);
        menu.hudText = hud.AddComponent<HUDTextExample>();
        menu.hudText.hudText = hud.AddComponent<HUDText>();

        // The extract and upgrade screens (opened from the role menu, back returns to it).
        extract.rootGo = Ui.Go("EquipExtract", go);
        Label("labTitle", extract.rootGo, 0f, 300f).text = "Extract";
        extract.btnBack = Button("btnBack", extract.rootGo, -560f, 300f, null);
        intensify.rootGo = Ui.Go("EquipIntensify", go);
        Label("labTitle", intensify.rootGo, 0f, 300f).text = "Upgrade";
        intensify.btnBack = Button("btnBack", intensify.rootGo, -560f, 300f, null);

        return menu;
    }

    static UILabel Label(string name, GameObject parent, float x, float y)
    {
        UILabel lab = Ui.Label(name, parent);
        lab.transform.localPosition = new Vector3(x, y, 0f);
        return lab;
    }

    static GameObject Button(string name, GameObject parent, float x, float y, string text)
    {
        GameObject b = Ui.Button(name, parent);
        b.transform.localPosition = new Vector3(x, y, 0f);
        if (text != null)
        {
            Ui.Label("lab" + char.ToUpperInvariant(name[3]) + name.Substring(4), b).text = text;
        }
        return b;
    }

    /// <summary>A slot that shows one equipment piece: its icon and level; clickable.</summary>
    static UIEquipment EquipmentSlot(string name, GameObject parent, bool prefab = false)
    {
        GameObject go = prefab ? EngineHost.NewPrefab(name) : Ui.Go(name, parent);
        go.layer = Ui.Layer;
        go.AddComponent<UISprite>().spriteName = "slot";
        go.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
        UIEquipment slot = go.AddComponent<UIEquipment>();
        slot.spIcon = Ui.Sprite("spIcon", go);
        slot.spIcon.spriteName = "slotEmpty";
        slot.labLv = Ui.Label("labLv", go);
        return slot;
    }

    /// <summary>A bag slot that shows one kind of item: its icon and count; clickable.</summary>
    static UIItemInBag ItemSlot()
    {
        GameObject go = EngineHost.NewPrefab("UIItemInBag");
        go.layer = Ui.Layer;
        go.AddComponent<UISprite>().spriteName = "slot";
        go.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
        UIItemInBag slot = go.AddComponent<UIItemInBag>();
        slot.spIcon = Ui.Sprite("spIcon", go);
        slot.spIcon.spriteName = "slotEmpty";
        slot.labAmount = Ui.Label("labAmount", go);
        return slot;
    }
}
