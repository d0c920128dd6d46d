/*
 * Runs a role screen for the role at previewIndex, which can differ from the current role. It
 * shows that role's stats, model, three equipped slots and a shared bag with an equipment page and
 * a consumable page. OnAwake wires every button and builds fixed pools of bag slot widgets. OnOpen
 * resets previewIndex to the current role and refreshes all panels, and the left/right buttons
 * refresh the per-role parts through SwitchPreview. Each refresh rebuilds dictionaries that map
 * slot GameObjects to their data, and click handlers look the clicked object up there. Each tip is
 * opened only after OnPause, and its close paths end in OnResume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UIMenu whose OnPause and OnResume also pause and resume the SkillListMenu on the same
/// GameObject, so the skill list ignores input while a tip is up.
/// </summary>
public class RoleMenu : UIMenu {
    // Header=====================================
    public UILabel labLv;
    public UILabel labHp;
    public UILabel labAtk;
    public UILabel labDef;
    public UILabel labExp;
    public UILabel labName;
    public Transform posToWhenSkillListOpen;
    public GameObject btnSkill;
    public GameObject btnExtract;
    public GameObject btnintensify;
    /// <summary>
    /// Found with GetComponent in OnAwake, so the SkillListMenu must sit on this same GameObject.
    /// Its showed flag decides whether refreshes also update the skill list.
    /// </summary>
    private SkillListMenu skillListMenu;
    /// <summary>
    /// previewIndex indexes profile.roleList, lockingStates, payTypes and payPrieces. The
    /// left/right handlers keep it between 0 and roleList.Count - 1, and OnOpen resets it to the
    /// current role.
    /// </summary>
    [HideInInspector]
    public int previewIndex = 0;

    // Role Model==================================
    public Transform rolePivot;
    /// <summary>
    /// roleGo holds the spawned model. UpdateRolePreview destroys it and spawns a new one each time
    /// it runs.
    /// </summary>
    [HideInInspector]
    public GameObject roleGo;

    // Equipments In Role==========================
    public UIEquipment uiHead;
    public UIEquipment uiWeapon;
    public UIEquipment uiCuirass;
    /// <summary>
    /// These three listeners are fetched once in OnAwake. UpdateUIEquipmentsInRole reassigns their
    /// onClick on each refresh.
    /// </summary>
    private UIEventListener listenerHead;
    private UIEventListener listenerWeapon;
    private UIEventListener listenerCuirass;

    // Equipments In Bag===========================
    public UIScrollView uiEquipmentsScrollView;
    public UITable uiEquipmentsTable;
    public UIEquipment uiEquipmentPrefab;
    /// <summary>
    /// This sets how many bag slots OnAwake creates, once. UpdateUIEquipmentsInBag walks the slots
    /// rather than the bag, so bag entries past this count are never drawn or clickable.
    /// </summary>
    public int uiEquipmentsTableSize = 21;
    private List<UIEquipment> uiEquipmentsInBag = new List<UIEquipment>();
    /// <summary>
    /// Only equipped slots with a non-empty key get an entry, so ClickUIEquipmentInRole ignores
    /// empty slots.
    /// </summary>
    private Dictionary<GameObject, StringPairInt> equipmentsSpiInRole = new Dictionary<GameObject, StringPairInt>();
    /// <summary>
    /// This maps each bag slot GameObject to the pair it shows. It is cleared and refilled on every
    /// UpdateUIEquipmentsInBag pass.
    /// </summary>
    private Dictionary<GameObject, StringPairInt> equipmentsSpiInBag = new Dictionary<GameObject, StringPairInt>();
    /// <summary>
    /// Kept parallel to uiEquipmentsInBag by index, so equipListenerInBag[i] belongs to slot i.
    /// </summary>
    private List<UIEventListener> equipListenerInBag = new List<UIEventListener>();

    // Items In Bag================================
    public UIScrollView svItemInBag;
    public UITable tabItemInBag;
    public UIItemInBag itemInBagPrefab;
    /// <summary>
    /// This maps each item slot GameObject to the hashId of the ItemProfile it shows. Items that
    /// cannot be used in the bag still get an entry here.
    /// </summary>
    public Dictionary<GameObject, int> itemIdsInBag = new Dictionary<GameObject, int>();
    private List<UIItemInBag> itemInBagList = new List<UIItemInBag>();
    private List<UIEventListener> itemListenerInBag = new List<UIEventListener>();
    public int uiItemsTableSize = 21;

    // Switch Bag Command==========================
    public GameObject pnlEquipInBag;
    public GameObject pnlItemInBag;
    public GameObject btnToEquip;
    public GameObject btnToItem;

    /// <summary>
    /// UpdateSpriteDepth reads these lists index by index. Both depth lists need at least as many
    /// entries as btnsInBagTop.
    /// </summary>
    public List<UISprite> btnsInBagTop = new List<UISprite>();
    public List<int> depthOrder0 = new List<int>();
    public List<int> depthOrder1 = new List<int>();
    public Color inactiveColor = Color.grey;
    private Color activeColor = Color.white;

    // Back/Next Button==========================
    public GameObject btnLeft;
    public GameObject btnRight;

    // Switch Role================================
    public GameObject btnShangChang;
    public UISprite spShangChang;
    public UILabel labShangChang;
    public string spNameYiShangChang;
    public string spNameShangChang;
    /// <summary>
    /// Both arrays are indexed by previewIndex in the unlock handler. Their length must cover every
    /// locked role that can be previewed. A positive payTypes entry charges through UpdateDiamond,
    /// and any other value charges through UpdateGlod.
    /// </summary>
    public int[] payTypes = new int[3];
    public int[] payPrieces = new int[3];

    public HUDTextExample hudText;

    private UIEquipmentTip equipmentTip;
    private GenericTip genericTip;

    // local state
    private GameObject selected;

    private EquipExtract epExtract;
    private EquipIntensify epIntensify;

    // Manager
    private UserManager userMgr;
    private GlobalManager globalMgr;

    // Use this for initialization
    protected override void OnAwake() {
        // The menu starts as Closed. SetBagType(Equip) runs before the slot pools exist, which is
        // possible because it only toggles panels, button sprites and scroll positions.
        openState = OpenState.Closed;
        userMgr = UserManager.Instance;
        globalMgr = GlobalManager.Instance;
        skillListMenu = GetComponent<SkillListMenu>();

        equipmentTip = GetComponentInChildren<UIEquipmentTip>();
        genericTip = GetComponentInChildren<GenericTip>();

        epExtract = GetComponent<EquipExtract>();
        epIntensify = GetComponent<EquipIntensify>();

        // Equip/Item
        UIEventListener.Get(btnToEquip).onClick = (go) => {
            SetBagType(BagType.Equip);
        };
        UIEventListener.Get(btnToItem).onClick = (go) => {
            SetBagType(BagType.Item);
        };
        // Default bag type
        SetBagType(BagType.Equip);

        // back/next
        UIEventListener.Get(btnLeft).onClick = (go) => {
            // The bounds checks make clicks at either end do nothing, so no refresh ever runs with
            // an out-of-range index.
            if (previewIndex > 0) {
                previewIndex--;
                SwitchPreview();
            }
        };
        UIEventListener.Get(btnRight).onClick = (go) => {
            if (previewIndex < userMgr.profile.roleList.Count - 1) {
                previewIndex++;
                SwitchPreview();
            }
        };
        // Switch Role
        UIEventListener.Get(btnShangChang).onClick = (go) => {
            // Switching role is refused while the loaded scene is StoryMode. Clicking when the
            // previewed role is already current also does nothing.
            if (Application.loadedLevelName == "StoryMode") {
                Debug.LogWarning("Can Not Swith Role In Map");
                return;
            }
            Debug.Log(string.Format("{0},{1}", previewIndex, userMgr.GetCurrentRole()));
            if (previewIndex != userMgr.GetCurrentRole()) {
                Debug.Log("userMgr.profile.lockingStates.Count=" + userMgr.profile.lockingStates.Count);
                int state = userMgr.profile.lockingStates[previewIndex];
                Debug.Log("lockstate = " + state);
                // A positive lockingStates entry means the role is owned, so it becomes current
                // with no charge. Otherwise a price prompt is built from payPrieces and payTypes.
                // For example, with previewIndex 2, payPrieces[2] = 500 and payTypes[2] = 1, the
                // prompt shows 500, and accepting calls UpdateDiamond(-500).
                if (state > 0) {
                    userMgr.SetCurrentRole(previewIndex);
                    Debug.Log("select role ok");
                    UpdateBtnShangChang();
                } else {
                    int prieces = payPrieces[previewIndex];
                    Debug.Log("prieces need = " + prieces);
                    string content = Localization.Get("k586") + " " + prieces + " ";
                    int aType = payTypes[previewIndex];
                    if (aType > 0) {
                        content += Localization.Get("k584");
                    } else {
                        content += Localization.Get("k580");
                    }
                    genericTip.SetType(Localization.Get("k587"),
                                      content, GenericTip.TipType.CancelOrAccept);
                    genericTip.onAccept = () => {
                        // The closure keeps aType and prieces from the click. The return value of
                        // the 0-amount update call is compared with the price before anything is
                        // charged.
                        bool enough = false;
                        if (aType > 0) {
                            if (userMgr.UpdateDiamond(0) >= prieces) {
                                enough = true;
                            }
                        } else {
                            if (userMgr.UpdateGlod(0) >= prieces) {
                                enough = true;
                            }
                        }
                        if (enough) {
                            if (aType > 0) {
                                userMgr.UpdateDiamond(-prieces);
                            } else {
                                userMgr.UpdateGlod(-prieces);
                            }

                            userMgr.SetCurrentRole(previewIndex);
                            // Setting lockingStates to 1 marks the role as owned, so later clicks
                            // take the free branch above.
                            userMgr.profile.lockingStates[previewIndex] = 1;
                            UpdateBtnShangChang();

                            genericTip.onCloseFinished = OnResume;
                            genericTip.Open(false);
                        } else {
                            // When funds are short, the same tip is shown again as Accept-only
                            // with new text. onAccept is replaced first so the next press only
                            // closes the tip, and OnResume then matches the OnPause below.
                            genericTip.onAccept = () => {
                                genericTip.onCloseFinished = OnResume;
                                genericTip.Open(false);
                            };
                            content = string.Empty;
                            if (aType > 0) {
                                content += Localization.Get("k584");
                            } else {
                                content += Localization.Get("k580");
                            }
                            content += " "+Localization.Get("k585");
                            genericTip.SetType(Localization.Get("k596"), content, GenericTip.TipType.Accept);
                        }
                    };
                    genericTip.onCancel = () => {
                        genericTip.onCloseFinished = OnResume;
                        genericTip.Open(false);
                    };
                    // The menu is paused before the tip opens. Each close path above sets
                    // onCloseFinished to OnResume, so every pause gets a matching resume.
                    OnPause();
                    genericTip.Open(true);
                }
            }
        };
        // Only pnlGo is hidden here, and showed is left unchanged, so OnOpen can show the skill
        // panel again when the menu returns.
        UIEventListener.Get(btnBack).onClick = (go) => {
            OnBack();
            if (skillListMenu.showed) {
                skillListMenu.pnlGo.SetActive(false);
            }
        };
        UIEventListener.Get(btnExtract).onClick = (go) => {
            ToMenu(epExtract);
            if (skillListMenu.showed) {
                skillListMenu.pnlGo.SetActive(false);
            }
        };
        UIEventListener.Get(btnintensify).onClick = (go) => {
            ToMenu(epIntensify);
            if (skillListMenu.showed) {
                skillListMenu.pnlGo.SetActive(false);
            }
        };

        // Both slot pools are created once, at their fixed sizes. Later refreshes only rebind data
        // and listeners, and never add or remove widgets. The lists start empty, so the listener
        // at index i always belongs to widget i.
        UIEquipment temp = null;
        for (int i = 0; i < uiEquipmentsTableSize; i++) {
            temp = NGUITools.AddChild(uiEquipmentsTable.gameObject, uiEquipmentPrefab.gameObject).GetComponent<UIEquipment>();
            uiEquipmentsInBag.Add(temp);
            temp.name = "UIEquipment[" + i + "]";
            equipListenerInBag.Add(UIEventListener.Get(temp.gameObject));
            equipListenerInBag[i].onClick = ClickUIEquipmentInBag;
        }
        // repositionNow asks the UITable to lay out the new children.
        uiEquipmentsTable.repositionNow = true;

        UIItemInBag uiItemInBag = null;
        for (int i = 0; i < uiItemsTableSize; i++) {
            uiItemInBag = NGUITools.AddChild(tabItemInBag.gameObject, itemInBagPrefab.gameObject).GetComponent<UIItemInBag>();
            itemInBagList.Add(uiItemInBag);
            uiItemInBag.name = "UIItemInBag[" + i + "]";
            itemListenerInBag.Add(UIEventListener.Get(uiItemInBag.gameObject));
            itemListenerInBag[i].onClick = ClickUIItemInBag;
        }
        tabItemInBag.repositionNow = true;

        // In role
        listenerHead = UIEventListener.Get(uiHead.gameObject);
        // These listener objects are fetched once here. UpdateUIEquipmentsInRole assigns their
        // handlers later.
        listenerWeapon = UIEventListener.Get(uiWeapon.gameObject);
        listenerCuirass = UIEventListener.Get(uiCuirass.gameObject);

        // The menu stays paused while the skill list slides. onMoveEnd resumes it, and the menu
        // root tweens for the same duration between zero and posToWhenSkillListOpen. The list is
        // refreshed only when it opens.
        UIEventListener.Get(btnSkill).onClick = (go) => {
            OnPause();
            skillListMenu.onMoveEnd = () => {
                OnResume();
            };

            if (skillListMenu.showed) {
                TweenPosition.Begin(rootGo, skillListMenu.duration, Vector3.zero);
                skillListMenu.MoveTo(false);
            } else {
                TweenPosition.Begin(rootGo, skillListMenu.duration, posToWhenSkillListOpen.localPosition);
                skillListMenu.MoveTo(true);
                skillListMenu.UpdateSkillList();
            }
        };
    }


    /// <summary>
    /// Shows one bag page and hides the other, restyles the top buttons and scrolls the chosen page
    /// back to its start.
    /// </summary>
    private void SetBagType(BagType bType) {
        switch (bType) {
            case BagType.Equip:
                pnlEquipInBag.SetActive(true);
                pnlItemInBag.SetActive(false);
                // Passing 2 as ignoreSp keeps the sprite at index 2 in the active colour on both
                // pages.
                UpdateSpriteDepth(btnsInBagTop, depthOrder0, 0, 2);
                uiEquipmentsScrollView.ResetPosition();
                break;
            case BagType.Item:
                pnlEquipInBag.SetActive(false);
                pnlItemInBag.SetActive(true);
                UpdateSpriteDepth(btnsInBagTop, depthOrder1, 1, 2);
                svItemInBag.ResetPosition();
                break;
            default:
                Debug.LogError(233);
                break;
        }
    }

    /// <summary>
    /// Sets one of three label and sprite states: the previewed role is current, owned but not
    /// current, or still locked. The last two share a sprite and differ only in label text.
    /// </summary>
    private void UpdateBtnShangChang() {
        if (previewIndex == userMgr.GetCurrentRole()) {
            labShangChang.text = Localization.Get("k581");
            spShangChang.spriteName = spNameYiShangChang;
        } else {
            int state = userMgr.profile.lockingStates[previewIndex];
            if (state > 0) {
                labShangChang.text = Localization.Get("k582");
                spShangChang.spriteName = spNameShangChang;
            } else {
                labShangChang.text = Localization.Get("k583");
                spShangChang.spriteName = spNameShangChang;
            }
        }
    }

    /// <summary>
    /// Gives sprite i the depth dpOrders[i]. Only sprites at activeSp or ignoreSp are coloured
    /// active. With the Equip arguments (0, 2), sprites 0 and 2 are white and sprite 1 gets
    /// inactiveColor.
    /// </summary>
    private void UpdateSpriteDepth(List<UISprite> spList, List<int> dpOrders, int activeSp, int ignoreSp) {
        UISprite temp = null;
        for (int i = 0, length = spList.Count; i < length; i++) {
            temp = spList[i];
            temp.depth = dpOrders[i];
            temp.color = (i == activeSp || i == ignoreSp) ? activeColor : inactiveColor;
        }
    }

    /// <summary>
    /// Refreshes only the per-role parts. The bag lists are not refreshed because they come from
    /// the profile as a whole, not from the previewed role.
    /// </summary>
    private void SwitchPreview() {
        UpdateBtnShangChang();
        UpdateRolePreview();
        UpdateStatusPanel();
        if (skillListMenu.showed) {
            skillListMenu.UpdateSkillList();
        }
        UpdateUIEquipmentsInRole();
    }

    /// <summary>
    /// The old model is destroyed before the new one is parented under rolePivot, so only one
    /// preview exists at a time.
    /// </summary>
    private void UpdateRolePreview() {
        if (roleGo != null) {
            Destroy(roleGo);
        }
        roleGo = globalMgr.AddRoleInRoom(rolePivot.gameObject, previewIndex);
        // flip
        SkeletonAnimation spineAmin = roleGo.GetComponentInChildren<SkeletonAnimation>();
        // A negative x scale mirrors the Spine model horizontally. Models without a
        // SkeletonAnimation are left as spawned.
        if (spineAmin != null) {
            spineAmin.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// Rebuilds equipmentsSpiInRole from the previewed role's head, weapon and cuirass. A slot
    /// whose pair is null or has an empty key is drawn empty and gets no dictionary entry.
    /// </summary>
    private void UpdateUIEquipmentsInRole() {
        equipmentsSpiInRole.Clear();
        RoleProfile role = userMgr.GetRoleProfile(previewIndex);
        StringPairInt tempHead = role.head;
        StringPairInt tempWeapon = role.weapon;
        StringPairInt tempCuirass = role.cuirass;

        if (tempHead == null || tempHead.key == string.Empty) {
            uiHead.UpdatePanel(null);
        } else {
            uiHead.UpdatePanel(tempHead);
            equipmentsSpiInRole.Add(uiHead.gameObject, tempHead);
        }
        if (tempWeapon == null || tempWeapon.key == string.Empty) {
            uiWeapon.UpdatePanel(null);
        } else {
            uiWeapon.UpdatePanel(tempWeapon);
            equipmentsSpiInRole.Add(uiWeapon.gameObject, tempWeapon);
        }
        if (tempCuirass == null || tempCuirass.key == string.Empty) {
            uiCuirass.UpdatePanel(null);
        } else {
            uiCuirass.UpdatePanel(tempCuirass);
            equipmentsSpiInRole.Add(uiCuirass.gameObject, tempCuirass);
        }

        listenerHead.onClick = ClickUIEquipmentInRole;
        listenerWeapon.onClick = ClickUIEquipmentInRole;
        listenerCuirass.onClick = ClickUIEquipmentInRole;
    }

    /// <summary>
    /// Slot i shows bag entry i, and slots past the end of the bag show null. Entries that are not
    /// null but have an empty key are collected so they can be pruned from the profile.
    /// </summary>
    private void UpdateUIEquipmentsInBag() {
        equipmentsSpiInBag.Clear();
        List<StringPairInt> eListInBag = userMgr.profile.equipmentsInBag;
        StringPairInt temp = null;
        UIEquipment uiEquip = null;

        List<int> indexNeedRemove = new List<int>();
        for (int i = 0, eListCount = eListInBag.Count, pCount = uiEquipmentsInBag.Count; i < pCount; i++) {
            uiEquip = uiEquipmentsInBag[i];
            // get data
            temp = (i >= eListCount ? null : eListInBag[i]);
            // Empty slots get a null onClick, and ClickUIEquipmentInBag also checks the dictionary
            // before acting.
            uiEquip.UpdatePanel(temp);

            // regist click listener
            if (!StringPairInt.IsNullOrEmpty(temp)) {
                equipmentsSpiInBag.Add(uiEquip.gameObject, temp);
                equipListenerInBag[i].onClick = ClickUIEquipmentInBag;
            } else {
                if (temp != null && string.IsNullOrEmpty(temp.key)) {
                    indexNeedRemove.Add(i);
                }
                equipListenerInBag[i].onClick = null;
            }
        }

        // Avoid bag has null entity
        for (int i = indexNeedRemove.Count - 1; i >= 0; i--) {
            // Entries are removed from the highest index down, so each removal leaves the smaller
            // indices still pointing at the right entries. With empty keys at 3 and 5, index 5 is
            // removed first, then 3. The method then calls itself to redraw, and this repeats
            // until a pass collects nothing.
            userMgr.RemoveFromBag(indexNeedRemove[i]);
        }
        if (indexNeedRemove.Count > 0) {
            Debug.LogWarning("ReUpdate UIEquipments In Bag");
            UpdateUIEquipmentsInBag();
        }
    }

    /// <summary>
    /// Runs in two passes. The first gathers consumables the user has more than zero of and that
    /// are marked showInBag, keeping counts in a parallel list. The second zips them onto the slot
    /// widgets by index.
    /// </summary>
    private void UpdateUIItemsInBag() {
        itemIdsInBag.Clear();
        List<Profile> profiles = globalMgr.itemMgr.GetProfileList();
        ItemProfile itemProfile = null;
        List<ItemProfile> itemPrList = new List<ItemProfile>();
        List<int> itemNumberList = new List<int>();
        // foreach
        for (int i = 0, pCount = profiles.Count; i < pCount; i++) {
            // Each entry from the item manager is cast to ItemProfile before its type is checked.
            itemProfile = (ItemProfile)profiles[i];

            if (itemProfile != null && itemProfile.itemType == ItemType.Consumables) {
                int itemNumber = userMgr.GetItemNumber(itemProfile.hashId);
                // Add to cache temporay
                if (itemNumber > 0 && itemProfile.showInBag) {
                    itemPrList.Add(itemProfile);
                    itemNumberList.Add(itemNumber);
                }
            }
        }
        UIItemInBag uiItemInBag = null;
        // zip and update
        for (int i = 0, pCount = itemInBagList.Count, iCount = itemPrList.Count; i < pCount; i++) {
            // Slot i gets itemPrList[i] and itemNumberList[i], which line up because both lists
            // are filled together. Slots past the end show null with a count of 0, and items
            // beyond the pool size are not shown.
            uiItemInBag = itemInBagList[i];

            // get data
            itemProfile = (i >= iCount ? null : itemPrList[i]);
            uiItemInBag.UpdatePanel(itemProfile, (itemProfile == null ? 0 : itemNumberList[i]));


            // regist click listener
            if (itemProfile != null) {
                // Every shown item gets a dictionary entry, but a click listener is attached only
                // when useableInBag is set.
                itemIdsInBag.Add(uiItemInBag.gameObject, itemProfile.hashId);
                if (itemProfile.useableInBag) {
                    itemListenerInBag[i].onClick = ClickUIItemInBag;
                } else {
                    itemListenerInBag[i].onClick = null;
                }
            } else {
                itemListenerInBag[i].onClick = null;
            }
        }
    }

    /// <summary>
    /// Items can be used only while the previewed role is owned. Otherwise a red HUD message
    /// appears and nothing happens.
    /// </summary>
    private void ClickUIItemInBag(GameObject go) {
        int state = userMgr.profile.lockingStates[previewIndex];
        if (state <= 0) {
            hudText.Add(Localization.Get("k588"),Color.red);
            return;
        }
        if (!itemIdsInBag.ContainsKey(go)) {
            Debug.LogWarning(233);
            return;
        }
        int Hashid = itemIdsInBag[go];
        ItemProfile itemProfile = null;
        // A successful use consumes one unit through UpdateItemNumber(-1). The item list and stats
        // are then redrawn, because the count and the role's values may change. Any failed lookup
        // or refused use falls through to the warning.
        if (globalMgr.itemMgr.GetProfile<ItemProfile>(Hashid, out itemProfile)) {
            ItemDesc itemDesc = itemProfile.GetComponent<ItemDesc>();
            if (itemDesc != null && userMgr.CanUseItem(itemDesc.key)) {
                userMgr.UseItem(itemDesc.key);
                userMgr.UpdateItemNumber(Hashid, -1);
                UpdateUIItemsInBag();
                UpdateStatusPanel();
                return;
            }
        }
        Debug.LogWarning(233);
    }

    /// <summary>
    /// UpdateRoleDamageAndDefence runs first, so GetDamage and GetDefence read freshly computed
    /// values. The exp label reads "current/total", for example "120/300".
    /// </summary>
    public void UpdateStatusPanel() {
        userMgr.UpdateRoleDamageAndDefence(previewIndex);
        int _lv = userMgr.GetLv(previewIndex);
        int _hp = userMgr.GetHealth(previewIndex);
        int _atk = userMgr.GetDamage(previewIndex);
        int _def = userMgr.GetDefence(previewIndex);
        int _exp = userMgr.GetExp(previewIndex);
        int _expAll = userMgr.GetExpInDB(previewIndex);

        NGUITools2.SetLabelText(labLv, _lv.ToString());
        NGUITools2.SetLabelText(labHp, _hp.ToString());
        NGUITools2.SetLabelText(labAtk, _atk.ToString());
        NGUITools2.SetLabelText(labDef, _def.ToString());
        NGUITools2.SetLabelText(labExp, _exp.ToString() + "/" + _expAll.ToString());
        NGUITools2.SetLabelText(labName, userMgr.GetRoleName(previewIndex));
    }

    protected override void OnOpen() {
        base.OnOpen();
        //  Update UIEquipments
        uiEquipmentsScrollView.ResetPosition();
        // previewIndex is reset before any refresh that reads it, so opening the menu always
        // starts on the current role.
        svItemInBag.ResetPosition();
        previewIndex = userMgr.GetCurrentRole();
        UpdateBtnShangChang();
        UpdateUIItemsInBag();
        UpdateUIEquipmentsInRole();
        UpdateUIEquipmentsInBag();
        //RolePreview
        UpdateRolePreview();
        // If the skill list was left showing, its panel is refreshed, reactivated and scrolled
        // back to the top.
        if (skillListMenu.showed) {
            skillListMenu.UpdateSkillList();
            skillListMenu.pnlGo.SetActive(true);
            skillListMenu.sv.ResetPosition();
        }
        // update State
        UpdateStatusPanel();
    }

    // Equipment
    private void ClickUIEquipmentInRole(GameObject go) {
        // This handles clicks on equipped slots. Empty slots have no dictionary entry and are
        // ignored. selected stores the clicked slot so the tip callbacks know which equipment to
        // act on.
        if (!equipmentsSpiInRole.ContainsKey(go)) {
            return;
        }
        equipmentTip.UpdatePanel(equipmentsSpiInRole[go], UIEquipmentTip.State.sellOrUnEquip);
        OnPause();
        selected = go;
        equipmentTip.onBack = ClickEquipmentTipBack;
        equipmentTip.onSell = ClickEquipmentTipSellInRole;
        equipmentTip.onUnequip = ClickEquipmentTipUnequipInRole;
        equipmentTip.Open(true);
    }

    /// <summary>
    /// The equipment tip is paused, not closed, while the confirm tip sits on top. The sale value
    /// shown is floor(buy * 0.6), so a buy price of 250 shows 150 and 99 shows 59.
    /// </summary>
    private void ClickEquipmentTipSellInRole() {
        equipmentTip.OnPause();
        StringPairInt equipSpi = equipmentsSpiInRole[selected];
        EquipmentProfile eqProfile = userMgr.GetEquipmentProfileInDB(equipSpi.key);
        genericTip.SetType(Localization.Get("k579"),
                                Localization.Get("k240") + "\n" +
                                Localization.Get(eqProfile.equipmentNameCn) + "\n" +
                                Localization.Get("k580") + " +" + Mathf.FloorToInt(eqProfile.buy * 0.6f).ToString()
                                , GenericTip.TipType.CancelOrAccept);
        genericTip.Open(true);
        genericTip.onAccept = this.ClickGenericTipAcceptSellInRole;
        genericTip.onCancel = this.ClickGenericTipCancelSell;
    }

    /// <summary>
    /// The menu and equipment tip are resumed and the equipment tip closed only after the confirm
    /// tip finishes closing. The data changes below run right away.
    /// </summary>
    private void ClickGenericTipAcceptSellInRole() {
        genericTip.Open(false).onCloseFinished = () => {
            OnResume();
            equipmentTip.OnResume();
            equipmentTip.Open(false);
        };

        StringPairInt removed = null;
        if (selected == uiHead.gameObject) {
            // For the head slot, the health value read before unequipping is multiplied by the max
            // health afterwards. For example, 0.5 with a new max of 180 sets health to 90.
            float healthAmount = userMgr.GetHealthAmount(previewIndex);
            removed = userMgr.UnEquipHead(previewIndex);
            userMgr.SetHealth(previewIndex, Mathf.RoundToInt(healthAmount * userMgr.GetMaxHealth(previewIndex)));
        } else if (selected == uiWeapon.gameObject) {
            removed = userMgr.UnEquipWeapon(previewIndex);
        } else if (selected == uiCuirass.gameObject) {
            removed = userMgr.UnEquipCuirass(previewIndex);
        } else {
            Debug.LogError(233);
        }
        // A sold item is not returned to the bag. Its sale value, floor(buy * 0.6), is added
        // through UpdateGlod.
        EquipmentProfile eqProfile = userMgr.GetEquipmentProfileInDB(removed.key);
        userMgr.UpdateGlod(Mathf.FloorToInt(eqProfile.buy * 0.6f));
        UpdateUIEquipmentsInRole();
        UpdateStatusPanel();
        selected = null;
    }

    /// <summary>
    /// Unequipping skips the confirm step. The tip closes and the menu resumes at once, then the
    /// removed item goes into the bag and both equipment views and the stats are redrawn.
    /// </summary>
    private void ClickEquipmentTipUnequipInRole() {
        equipmentTip.Open(false);
        OnResume();

        StringPairInt removed = null;
        if (selected == uiHead.gameObject) {
            float healthAmount = userMgr.GetHealthAmount(previewIndex);
            removed = userMgr.UnEquipHead(previewIndex);
            userMgr.SetHealth(previewIndex, Mathf.RoundToInt(healthAmount * userMgr.GetMaxHealth(previewIndex)));
        } else if (selected == uiWeapon.gameObject) {
            removed = userMgr.UnEquipWeapon(previewIndex);
        } else if (selected == uiCuirass.gameObject) {
            removed = userMgr.UnEquipCuirass(previewIndex);
        } else {
            Debug.LogError(233);
        }
        userMgr.PutInBag(removed);
        UpdateUIEquipmentsInRole();
        UpdateUIEquipmentsInBag();
        UpdateStatusPanel();
        selected = null;
    }

    /// <summary>
    /// Bag equipment can be opened only while the previewed role is owned, the same rule item use
    /// follows.
    /// </summary>
    private void ClickUIEquipmentInBag(GameObject go) {
        int state = userMgr.profile.lockingStates[previewIndex];
        if (state <= 0) {
            hudText.Add(Localization.Get("k588"),Color.red);
            return;
        }
        
        if (!equipmentsSpiInBag.ContainsKey(go)) {
            return;
        }
        equipmentTip.UpdatePanel(equipmentsSpiInBag[go], UIEquipmentTip.State.sellOrEquip);
        OnPause();
        selected = go;
        equipmentTip.onBack = ClickEquipmentTipBack;
        equipmentTip.onSell = ClickEquipmentTipSellInBag;
        equipmentTip.onEquip = ClickEquipmentTipEquipInBag;
        equipmentTip.Open(true);
    }

    /// <summary>
    /// Closes the tip without changes, clears selected and resumes the menu.
    /// </summary>
    private void ClickEquipmentTipBack() {
        selected = null;
        equipmentTip.Open(false);
        OnResume();
    }

    // Click to Equip
    private void ClickEquipmentTipEquipInBag() {
        // The item in the matching slot is read before equipping, so it can be returned to the bag
        // afterwards. Head swaps keep the health ratio in the same way as unequipping.
        equipmentTip.Open(false);
        StringPairInt equipSpi = equipmentsSpiInBag[selected];
        StringPairInt putInBag = null;
        bool cancel = false;
        EquipmentProfile eqProfile = userMgr.GetEquipmentProfileInDB(equipSpi.key);
        // An Unknown type does nothing but log a warning and resume the menu.
        switch (eqProfile.equipmentType) {
            case EquipmentType.Unknown:
                cancel = true;
                Debug.LogWarning(string.Format("Key = {0}, Type = {1}", equipSpi.key, eqProfile.equipmentType));
                OnResume();
                break;
            case EquipmentType.Head:
                putInBag = userMgr.GetHead(previewIndex);
                float healthAmount = userMgr.GetHealthAmount(previewIndex);
                userMgr.EquipHead(previewIndex, equipSpi);
                userMgr.SetHealth(previewIndex, Mathf.RoundToInt(healthAmount * userMgr.GetMaxHealth(previewIndex)));
                break;
            case EquipmentType.Weapon:
                putInBag = userMgr.GetWeapon(previewIndex);
                userMgr.EquipWeapon(previewIndex, equipSpi);
                break;
            case EquipmentType.Cuirass:
                putInBag = userMgr.GetCuirass(previewIndex);
                userMgr.EquipCuirass(previewIndex, equipSpi);
                break;
        }
	
	 // Unless the type was Unknown, the new item leaves the bag before the old one is added, and
	 // the old one is added only if it is non-empty. The views and stats are then redrawn.
	 if (!cancel) {
		
        userMgr.RemoveFromBag(equipSpi);
        if (!StringPairInt.IsNullOrEmpty(putInBag)) {
            userMgr.PutInBag(putInBag);
        }
        // UpdateUI
        UpdateUIEquipmentsInBag();
        UpdateUIEquipmentsInRole();
        UpdateStatusPanel();
        OnResume();
		}
    }

    /// <summary>
    /// This mirrors the in-role sell prompt, with the same floor(buy * 0.6) value, for the bag slot
    /// stored in selected.
    /// </summary>
    private void ClickEquipmentTipSellInBag() {
        equipmentTip.OnPause();
        StringPairInt equipSpi = equipmentsSpiInBag[selected];
        EquipmentProfile eqProfile = userMgr.GetEquipmentProfileInDB(equipSpi.key);
        genericTip.SetType(Localization.Get("k579"),
                                Localization.Get("k240") + "\n" +
                                Localization.Get(eqProfile.equipmentNameCn) + "\n" +
                                Localization.Get("k580") + "+" + Mathf.FloorToInt(eqProfile.buy * 0.6f).ToString()
                                , GenericTip.TipType.CancelOrAccept);
        genericTip.Open(true);
        genericTip.onAccept = this.ClickGenericTipAcceptSellInBag;
        genericTip.onCancel = this.ClickGenericTipCancelSell;
    }

    /// <summary>
    /// Only the equipment tip is resumed. The menu stays paused because that tip is still open.
    /// </summary>
    private void ClickGenericTipCancelSell() {
        genericTip.Open(false).onCloseFinished = () => {
            equipmentTip.OnResume();
        };
    }

    /// <summary>
    /// The equipment tip closes right away, and the menu resumes once the confirm tip finishes
    /// closing. The item is removed by value, its sale value is added through UpdateGlod and the
    /// bag is redrawn.
    /// </summary>
    private void ClickGenericTipAcceptSellInBag() {
        genericTip.Open(false).onCloseFinished = () => {
            equipmentTip.OnResume();
            OnResume();
        };
        equipmentTip.Open(false);
        StringPairInt equipSpi = equipmentsSpiInBag[selected];
        userMgr.RemoveFromBag(equipSpi);
        EquipmentProfile eqProfile = userMgr.GetEquipmentProfileInDB(equipSpi.key);
        userMgr.UpdateGlod(Mathf.FloorToInt(eqProfile.buy * 0.6f));
        UpdateUIEquipmentsInBag();
    }

    /// <summary>
    /// The skill list is paused together with the menu so it stops responding while a tip is open.
    /// </summary>
    public override void OnPause() {
        base.OnPause();
        skillListMenu.Pause();
    }

    /// <summary>
    /// Resuming the menu also resumes the skill list, matching OnPause.
    /// </summary>
    public override void OnResume() {
        base.OnResume();
        skillListMenu.Resume();
    }
}
