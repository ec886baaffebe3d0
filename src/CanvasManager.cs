/*
 * Drives the game's UI from one scene-wide instance: panels fade in and out through DOTween with
 * one tween per canvas group at a time, and the HUD and a full-screen fader fade on request. Team
 * cards, the config lists and scan cards are built from prefabs out of TeamManager's data.
 * ChangePanel hides whatever currentPanelType names before showing the new panel, so that field
 * must match what is visible. Team cards are keyed by unit id and stay until UpdateTeamCardEmpty
 * drops units that left the team. Item scan cards are kept per item and unit scan cards on the
 * unit, and ClearScanCards removes both from the container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The game's HUD: panels, help board, screen and HUD fades, team cards, scan cards and the config lists.
/// </summary>
public class CanvasManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy themselves and leave it
    /// unchanged.
    /// </summary>
    static CanvasManager _can;
    /// <summary>
    /// No lookup is done, so this is null until some instance has run Awake.
    /// </summary>
    public static CanvasManager Can
    {
        get
        {
            return _can;
        }
    }

    public enum PanelType { None, Config, Map, Log, Menu }
    /// <summary>
    /// Writing this directly skips DisplayPanel, so the next ChangePanel would hide the panel named
    /// here rather than the one on screen.
    /// </summary>
    public PanelType currentPanelType = PanelType.None;

    [Header("Panels")]
    [SerializeField]
    CanvasGroup configPanel;
    [SerializeField]
    CanvasGroup mapPanel;
    [SerializeField]
    CanvasGroup menuPanel;
    public GameObject helpBoard;
    /// <summary>
    /// A new fade on a panel kills that panel's running tween first, so quick toggles end at the
    /// last asked alpha.
    /// </summary>
    Dictionary<CanvasGroup, Tweener> panelTweeners = new Dictionary<CanvasGroup, Tweener>();

    [Header("Hud")]
    [SerializeField]
    CanvasGroup hudCanvasGroup;
    [SerializeField]
    CanvasGroup screenFader;
    [SerializeField]
    float fadeScreenDuration = 1f;
    /// <summary>
    /// Both tweeners are killed before being replaced, for the same reason as the panel tweeners.
    /// </summary>
    Tweener hudTweener;
    Tweener screenTweener;
    public OverActionMenu overActionMenu;
    public UIRessourcesAmount uiRessourcesAmount;
    public UIRessourcesStats uiRessourcesStats;

    [Header("Team cards")]
    [SerializeField]
    CanvasGroup teamCardsCanvasGroup;
    [SerializeField]
    Transform teamCardsCont;
    [SerializeField]
    GameObject teamCardPrefab;
    [SerializeField]
    GameObject teamCardEmptyPrefab;
    /// <summary>
    /// Keyed by unit id, so a card can be handed to a new Unit object with the same id.
    /// </summary>
    Dictionary<string, TeamUnitCard> teamCards = new Dictionary<string, TeamUnitCard>();
    /// <summary>
    /// Rebuilt from scratch on each UpdateTeamCardEmpty call.
    /// </summary>
    List<GameObject> emptyCards = new List<GameObject>();

    [Header("Config lists")]
    [SerializeField]
    Transform configUnitsCont;
    [SerializeField]
    Transform configPluginsCont;
    [SerializeField]
    GameObject configUnitLabelPrefab;
    [SerializeField]
    GameObject pluginItemPrefab;
    [SerializeField]
    GameObject pluginPlaceHolderPrefab;
    [SerializeField]
    GameObject pluginForAssignContPrefab;

    [Header("Scan cards")]
    [SerializeField]
    Transform scanCardsCont;
    [SerializeField]
    GameObject scanCardPrefab;
    [SerializeField]
    float scanCardSpacing = 60f;
    /// <summary>
    /// Only items passed to InitItemScanCards appear here; unit cards are reached through
    /// Unit.scanCard.
    /// </summary>
    Dictionary<Item, ScanCard> itemScanCards = new Dictionary<Item, ScanCard>();
    /// <summary>
    /// List order is stack order: index 0 sits at the top.
    /// </summary>
    List<ScanCard> displayedScanCards = new List<ScanCard>();


    private void Awake()
    {
        // A duplicate destroys its whole GameObject, not only this component.
        if ((_can != null) && (_can != this))
        {
            Destroy(gameObject);
        }
        else
        {
            _can = this;
        }
    }


    #region panels

    /// <summary>
    /// Hides the open panel and shows the asked one; None only hides. The menu pauses the game while open.
    /// </summary>
    public void ChangePanel(PanelType type)
    {
        // Asking for the current type skips the hide and shows it again, so ChangePanel(Config)
        // twice rebuilds the config lists; None matches no case in DisplayPanel and shows nothing.
        if (type != currentPanelType)
        {
            DisplayPanel(currentPanelType, false);
        }
        currentPanelType = type;
        DisplayPanel(type, true);
    }

    void DisplayPanel(PanelType type, bool displayIt)
    {
        switch (type)
        {
            case PanelType.Config:
                if (displayIt)
                {
                    // Lists are rebuilt before the fade starts, so the panel never fades in with
                    // stale contents.
                    UpdateConfigPanel();
                }
                FadePanel(configPanel, displayIt);
                break;
            case PanelType.Map:
                FadePanel(mapPanel, displayIt);
                break;
            case PanelType.Log:
                // The log view has no canvas group here; DialogboxManager shows and hides it.
                DialogboxManager.Dm.DisplayLogs(displayIt);
                break;
            case PanelType.Menu:
                FadePanel(menuPanel, displayIt);
                // Pause changes only when it differs from the wanted state and no message is on:
                // opening the menu in a running game pauses it, closing it while paused resumes,
                // and with a message on the pause is left as it is.
                if (displayIt != GameManager.Gm.gameIsPaused && !GameManager.Gm.gameHasMessageOn)
                {
                    GameManager.Gm.SetActivePause(displayIt);
                }
                break;
        }
    }

    void FadePanel(CanvasGroup panel, bool displayIt)
    {
        Tweener tweener;
        if (panelTweeners.TryGetValue(panel, out tweener))
        {
            tweener.Kill();
        }
        // Fading in takes 0.4 s and fading out 0.2 s.
        panelTweeners[panel] = panel.DOFade(displayIt ? 1f : 0f, displayIt ? 0.4f : 0.2f).SetEase(Ease.OutCubic);
        // Interaction flips at once, so a panel still fading out already ignores clicks.
        panel.interactable = displayIt;
        panel.blocksRaycasts = displayIt;
    }

    public void ToggleHelpDisplay()
    {
        // Independent of currentPanelType and the panel fades.
        helpBoard.SetActive(!helpBoard.activeSelf);
    }

    /// <summary>
    /// True hides the HUD (a message box is up), false shows it again.
    /// </summary>
    public void FadeHud(bool hide)
    {
        hudTweener.Kill();
        hudTweener = hudCanvasGroup.DOFade(hide ? 0f : 1f, 0.3f).SetEase(Ease.OutExpo);
        hudCanvasGroup.interactable = !hide;
        hudCanvasGroup.blocksRaycasts = !hide;
    }

    public void FadeScreen(float alpha, float delay)
    {
        screenTweener.Kill();
        // Clicks are blocked from the start of any fade toward an alpha above 0, and freed at once
        // when fading to 0 even though the screen is still dark.
        screenFader.blocksRaycasts = alpha > 0f;
        screenTweener = screenFader.DOFade(alpha, fadeScreenDuration).SetDelay(delay).SetEase(Ease.OutCubic);
    }

    #endregion


    #region team cards

    public void SetCardActive()
    {
        // Fades the team cards in; nothing here fades them out again.
        teamCardsCanvasGroup.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
        teamCardsCanvasGroup.interactable = true;
        teamCardsCanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// A unit already carded (same id, from the previous level) takes its card back.
    /// </summary>
    public void AddTeamCard(GameObject unitGo)
    {
        Unit unit = unitGo.GetComponent<Unit>();
        TeamUnitCard card;
        if (!teamCards.TryGetValue(unit.unitDatas.unitId, out card))
        {
            // A new card is appended to the container; a reused card keeps its place.
            card = Instantiate(teamCardPrefab, teamCardsCont).GetComponent<TeamUnitCard>();
            teamCards.Add(unit.unitDatas.unitId, card);
        }
        // The Unit is reassigned because a reused card may have pointed at the previous level's
        // object.
        card.unit = unit;
        card.UpdateCard(true);
    }

    public void UpdateTeamCard(GameObject unitGo)
    {
        Unit unit = unitGo.GetComponent<Unit>();
        TeamUnitCard card;
        // An id with no card is ignored; no card is created here.
        if (teamCards.TryGetValue(unit.unitDatas.unitId, out card))
        {
            card.unit = unit;
            card.UpdateCard(true);
        }
    }

    /// <summary>
    /// Drops the cards of units out of the team, numbers the others as SelectUnitByNum does, and puts
    /// one empty card after them for each free companion slot.
    /// </summary>
    public void UpdateTeamCardEmpty()
    {
        // Team order comes from the player dictionary's key order and sets the card numbers below.
        List<string> teamIds = new List<string>(TeamManager.Tm.unitDictPlayer.Keys);
        // Keys are copied because removing from teamCards while enumerating it would throw.
        foreach (string id in new List<string>(teamCards.Keys))
        {
            if (!teamIds.Contains(id))
            {
                Destroy(teamCards[id].gameObject);
                teamCards.Remove(id);
            }
        }
        for (int i = 0; i < teamIds.Count; i++)
        {
            if (teamCards.ContainsKey(teamIds[i]))
            {
                // Numbers are 1-based by team position: a team of node, a, b gets 1, 2, 3.
                teamCards[teamIds[i]].SetNum(i + 1);
            }
        }

        foreach (GameObject emptyCard in emptyCards)
        {
            Destroy(emptyCard);
        }
        emptyCards.Clear();
        // The node takes no companion slot.
        int companions = teamIds.Contains(TeamManager.Tm.teamDatas.unitNodeId) ? teamIds.Count - 1 : teamIds.Count;
        // With 3 companion slots and a team of the node plus one unit, companions is 1 and two
        // empty cards are added; when companions reach or pass the slot count the loop adds none.
        for (int i = TeamManager.Tm.CompanionSlots - companions; i > 0; i--)
        {
            emptyCards.Add(Instantiate(teamCardEmptyPrefab, teamCardsCont));
        }
    }

    /// <summary>
    /// Each card gets the same addBtnCheck flag.
    /// </summary>
    public void UpdateTeamCardPlugin(bool addBtnCheck)
    {
        foreach (TeamUnitCard card in teamCards.Values)
        {
            card.UpdateCard(addBtnCheck);
        }
    }

    #endregion


    #region config lists

    /// <summary>
    /// Rebuilds the vessels.config lists: each companion with its two slots (fitted plugin or empty
    /// slot), then the collected plugins fitted on no unit.
    /// </summary>
    public void UpdateConfigPanel()
    {
        // Destroy is deferred to the end of the frame, so the old children still sit under the
        // containers until then.
        foreach (Transform child in configUnitsCont)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in configPluginsCont)
        {
            Destroy(child.gameObject);
        }

        // The node is skipped; only companions get a label and slots.
        foreach (Unit unit in TeamManager.Tm.UnitListPlayer)
        {
            if (unit.unitDatas.unitId == TeamManager.Tm.teamDatas.unitNodeId)
            {
                continue;
            }
            Instantiate(configUnitLabelPrefab, configUnitsCont).GetComponent<Text>().text = unit.unitDatas.unitName;
            // Each companion has exactly two slots, so pluginsActive must hold at least two
            // entries.
            for (int i = 0; i < 2; i++)
            {
                // A slot holding none gets a placeholder that records the unit and slot to receive
                // a plugin.
                if (unit.unitDatas.pluginsActive[i] != ItemBlueprint.BlueprintType.none)
                {
                    UIPluginItem pluginItem = Instantiate(pluginItemPrefab, configUnitsCont).GetComponent<UIPluginItem>();
                    pluginItem.label.text = unit.unitDatas.pluginsActive[i].ToString();
                    pluginItem.unitId = unit.unitDatas.unitId;
                    pluginItem.pluginType = unit.unitDatas.pluginsActive[i];
                    pluginItem.slotIndex = i;
                }
                else
                {
                    UIPluginPlaceHolder placeHolder = Instantiate(pluginPlaceHolderPrefab, configUnitsCont).GetComponent<UIPluginPlaceHolder>();
                    placeHolder.uiPluginToAssignCont.unitId = unit.unitDatas.unitId;
                    placeHolder.uiPluginToAssignCont.slotIndex = i;
                }
            }
        }

        // Plugins with a unitId are already listed under their unit's slots above.
        foreach (PluginCollectedItem item in TeamManager.Tm.teamDatas.collectedPlugins)
        {
            // A plugin fitted on no unit has no unitId.
            if (item.unitId == null)
            {
                Instantiate(pluginForAssignContPrefab, configPluginsCont).GetComponent<UIPluginForAssignCont>().PluginItem = item;
            }
        }
    }

    #endregion


    #region scan cards

    /// <summary>
    /// A second call for the same item replaces its dictionary entry.
    /// </summary>
    public void InitItemScanCards(Item item)
    {
        ScanCard card = Instantiate(scanCardPrefab, scanCardsCont).GetComponent<ScanCard>();
        card.cardType = ScanCard.CardType.Item;
        card.InitItem(item);
        itemScanCards[item] = card;
    }

    public void InitUnitScanCards(Unit unit)
    {
        ScanCard card = Instantiate(scanCardPrefab, scanCardsCont).GetComponent<ScanCard>();
        card.cardType = ScanCard.CardType.Unit;
        card.InitUnit(unit);
        unit.scanCard = card;
    }

    /// <summary>
    /// Items made during play (decoys) have no scan card.
    /// </summary>
    public void DisplayItemScanCard(Item item, bool display)
    {
        ScanCard card;
        if (itemScanCards.TryGetValue(item, out card))
        {
            DisplayScanCard(card, display);
        }
    }

    public void DisplayUnitScanCard(Unit unit, bool display)
    {
        // Expects InitUnitScanCards to have set unit.scanCard.
        DisplayScanCard(unit.scanCard, display);
    }

    /// <summary>
    /// A shown card is the selected one (its first selection reveals its texts); shown cards are
    /// stacked in the order they came.
    /// </summary>
    void DisplayScanCard(ScanCard card, bool display)
    {
        if (display)
        {
            // Other selected cards are deselected first, so at most one shown card is selected.
            foreach (ScanCard other in displayedScanCards)
            {
                if (other != card && other.isSelected)
                {
                    other.SetOverState(false);
                }
            }
            // Showing an already shown card keeps its place in the stack instead of adding it
            // twice.
            if (!displayedScanCards.Contains(card))
            {
                displayedScanCards.Add(card);
            }
            // Selection is set only when missing, so showing the selected card again does not
            // repeat SetOverState(true).
            if (!card.isSelected)
            {
                card.SetOverState(true);
            }
        }
        else
        {
            if (card.isSelected)
            {
                card.SetOverState(false);
            }
            // Removing a card that was not shown does nothing.
            displayedScanCards.Remove(card);
        }
        card.DisplayCard(display);

        // With spacing 60 and three shown cards the targets are 0, -60 and -120; hiding the middle
        // one moves the last to -60.
        for (int i = 0; i < displayedScanCards.Count; i++)
        {
            displayedScanCards[i].thisRectTransform.DOLocalMoveY(-i * scanCardSpacing, 0.2f, false).SetEase(Ease.OutCubic);
        }
    }

    public void UnselectScanCards()
    {
        // Cards stay shown and stacked; only their selection is dropped.
        foreach (ScanCard card in displayedScanCards)
        {
            if (card.isSelected)
            {
                card.SetOverState(false);
            }
        }
    }

    /// <summary>
    /// Removes the cards of the level left behind.
    /// </summary>
    public void ClearScanCards()
    {
        foreach (Transform child in scanCardsCont)
        {
            Destroy(child.gameObject);
        }
        // The bookkeeping is cleared alongside the destroyed objects, so a later Display call
        // finds no stale card.
        itemScanCards.Clear();
        displayedScanCards.Clear();
    }

    #endregion
}
