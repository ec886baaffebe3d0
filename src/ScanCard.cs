/*
 * Drives one scan card in the UI, which shows scan text and a coloured status marker for either an
 * Item or a Unit. InitItem or InitUnit stores the target, and DisplayCard fades the card in or out
 * while restarting a countdown. Update runs that countdown and, once it expires with the card not
 * hovered, calls CanvasManager with false for the card's target. SetOverState plays the hover
 * highlight, scrambles the real text in on the first hover, and then calls SetStatus to recolour
 * the marker. The shared flags isSelected, isRevealed and fadeOutWaiting tie these paths together.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// cardType is not set by InitItem or InitUnit, yet every branch uses it to choose between item and
/// unit, so it must match whichever reference was initialized.
/// </summary>
public class ScanCard : MonoBehaviour
{
    #region VARIABLES
    [Header("Refs")]
    [SerializeField] private CanvasGroup thisCanvasGroup = default;
    public RectTransform thisRectTransform;
    [SerializeField] private RectTransform backgroundRectTransform = default;
    [SerializeField] private CanvasGroup backgroundCanvasGroup = default;
    [SerializeField] private RectTransform selectLineRectTransform = default;
    [SerializeField] private CanvasGroup selectLineCanvasGroup = default;
    [SerializeField] private RectTransform textGroupRectTransform = default;
    [SerializeField] private RectTransform statusRectTransform = default;
    [SerializeField] private Image statusImage = default;
    [SerializeField] private CanvasGroup statusCanvasGroup = default;
    [SerializeField] private TextMeshProUGUI textLabel = default;
    [SerializeField] private TextMeshProUGUI textId = default;
    [SerializeField] private TextMeshProUGUI textNote = default;
    [SerializeField] private Transform statsContainer = default;
    [SerializeField] private GameObject attackPictPrefab = default;
    /// <summary>
    /// Seconds the card stays up after the last DisplayCard call before Update tries to hide it.
    /// </summary>
    [SerializeField] private float fadeOutDelay = 4f;

    [Header("ReadOnly")]
    public bool isSelected;
    public CardType cardType;
    public ScanStatus scanStatus;
    public Item item;
    public Unit unit;
    public bool isDisplayed;
    [SerializeField] private string strLabel = default;
    [SerializeField] private string strId = default;
    [SerializeField] private string strNote = default;
    /// <summary>
    /// Set once, on the first hover, and never cleared; it gates the text scramble and the revealed
    /// unit status colours.
    /// </summary>
    [SerializeField] private bool isRevealed = default;
    [SerializeField] private float fadeOutTimer = default;
    [SerializeField] private bool fadeOutWaiting = default;

    public enum CardType { Item, Unit }
    public enum ScanStatus { Default, Green, Red, Purple }
    #endregion

    #region TWEENERS
    /// <summary>
    /// These are kept so each can be killed before a replacement starts, which stops two tweens
    /// from fighting over the same properties.
    /// </summary>
    private Sequence seqSelectedOn;
    private Sequence seqSelectedOff;
    private Tweener statusTweener;
    private Tweener displayTweener;
    #endregion

    void Update()
    {
        if (fadeOutWaiting)
        {
            // At the default 4 seconds and 60 frames per second, this branch runs for about 240
            // frames before the hide check is reached.
            if (fadeOutTimer > 0)
            {
                fadeOutTimer -= Time.deltaTime;
                return;
            }
            // While the card is hovered the timer stays expired and this check repeats every
            // frame, so the hide happens on the first frame after hover ends unless DisplayCard
            // restarts the timer.
            if (!isSelected)
            {
                // The flag is cleared before the hide call, so the hide request is sent only once
                // per countdown.
                fadeOutWaiting = false;

                if (cardType == CardType.Item)
                {
                    CanvasManager.Can.DisplayItemScanCard(item, false);
                }
                else
                {
                    CanvasManager.Can.DisplayUnitScanCard(unit, false);
                }
            }
        }
    }

    #region CARD METHODS
    public void DisplayCard(bool display)
    {
        // Every call, including a repeated or a hide call, restarts the countdown, so repeated
        // display calls keep the card alive.
        fadeOutTimer = fadeOutDelay;
        fadeOutWaiting = true;

        // The early return skips only the fade; the timer has already been reset above.
        if (isDisplayed == display) return;
        isDisplayed = display;
        displayTweener.Kill();
        if (isDisplayed)
        {
            // The card fades in over 0.4 seconds and fades out over a faster 0.2 seconds.
            displayTweener = thisCanvasGroup.DOFade(1, 0.4f).SetEase(Ease.OutCubic);
        }
        else
        {
            displayTweener = thisCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
        }
    }

    public void SetOverState(bool over)
    {
        // Both sequences are killed so a quick hover toggle cannot leave the opposite animation
        // running; the new one tweens from whatever values are current.
        seqSelectedOn.Kill();
        seqSelectedOff.Kill();

        isSelected = over;
        if (isSelected)
        {
            seqSelectedOn = DOTween.Sequence();
            // Highlight: the background appears, the text shifts 5 units right, the select line
            // shifts 5 units left, and the text turns dark to contrast with the background.
            seqSelectedOn.Append(backgroundCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textGroupRectTransform.DOLocalMoveX(5, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textLabel.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textId.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(selectLineCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(selectLineRectTransform.DOLocalMoveX(-5, 0.2f).SetEase(Ease.OutCubic));
            // The note is tinted only for items, because for units it may be blank or replaced by
            // attack pictograms.
            if (cardType == CardType.Item)
            {
                seqSelectedOn.Join(textNote.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            }
        }
        else
        {
            seqSelectedOff = DOTween.Sequence();
            // Un-highlighting takes 0.4 seconds instead of 0.2 and returns the text to the light
            // colour.
            seqSelectedOff.Append(backgroundCanvasGroup.DOFade(0, 0.4f).SetEase(Ease.OutCubic));
            seqSelectedOff.Join(textGroupRectTransform.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutCubic));
            seqSelectedOff.Join(textLabel.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
            seqSelectedOff.Join(textId.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
            seqSelectedOff.Join(selectLineCanvasGroup.DOFade(0, 0.4f).SetEase(Ease.OutCubic));
            seqSelectedOff.Join(selectLineRectTransform.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutCubic));
            if (cardType == CardType.Item)
            {
                seqSelectedOff.Join(textNote.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
            }
        }

        // The reveal happens on the first hover only; later hovers just animate and recolour.
        if (cardType == CardType.Item)
        {
            if (!isRevealed)
            {
                isRevealed = true;
                // The status marker is hidden and faded back in over 0.3 seconds while each text
                // scrambles in over 0.8 seconds.
                statusCanvasGroup.alpha = 0;
                textLabel.DOText(item.GetItemScanLabel(), 0.8f, true, ScrambleMode.All);
                textId.DOText(item.GetItemScanId(), 0.8f, true, ScrambleMode.All);
                textNote.DOText(item.GetItemScanNote(), 0.8f, true, ScrambleMode.All);
                statusCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
            }
        }
        else
        {
            if (!isRevealed)
            {
                isRevealed = true;
                statusCanvasGroup.alpha = 0;
                textLabel.DOText(unit.GetUnitScanLabel(), 0.8f, true, ScrambleMode.All);
                textId.DOText(unit.GetUnitScanId(), 0.8f, true, ScrambleMode.All);
                statusCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
                // Enemy units show attack pictograms and get an empty note, errand units get their
                // scan note, and other units leave the note as it was.
                if (unit.unitDatas.unitFaction == Unit.UnitFaction.enemy)
                {
                    DisplayStats();
                    textNote.text = "";
                }
                else if (unit.unitDatas.unitType == Unit.UnitType.errand)
                {
                    textNote.DOText(unit.GetUnitScanNote(), 0.8f, true, ScrambleMode.All);
                }
            }
        }

        // This runs on every hover change because the Default status colour depends on isSelected.
        SetStatus();
    }

    /// <summary>
    /// The container is cleared, then one pictogram is placed per attack point, 12 units apart from
    /// x = 5; for example, strength 3 gives x = 5, 17 and 29, and a strength of zero or less gives
    /// none.
    /// </summary>
    void DisplayStats()
    {
        float statToCenter;
        foreach(Transform child in statsContainer)
        {
            // Unity defers Destroy to the end of the frame, so the old pictograms are still
            // children while the new ones are added.
            GameObject.Destroy(child.gameObject);
        }
        statToCenter = 5;
        for (int i = 0; i < unit.AttackStrength; i++)
        {
            GameObject newPict = GameObject.Instantiate(attackPictPrefab, statsContainer);
            newPict.transform.localPosition = new Vector2(statToCenter, 0);
            statToCenter += 12;
        }
    }

    public void SetStatus()
    {
        // For items the colour follows item state: a used door is green and an unused one red;
        // keys and blueprints are green until used; portals are green when operational; resources
        // are red once their energy is 0 or less.
        if (cardType == CardType.Item)
        {
            switch (item.itemDatas.itemType)
            {
                case ItemDatas.ItemType.door:
                    scanStatus = (item.itemDatas.isUsed) ? ScanStatus.Green : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.key:
                    scanStatus = (item.itemDatas.isUsed) ? ScanStatus.Default : ScanStatus.Green;
                    break;
                case ItemDatas.ItemType.portal:
                    scanStatus = (item.itemDatas.isOperational) ? ScanStatus.Green : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.ressource:
                    // This requires an ItemRessources component on the same object as the item.
                    scanStatus = (item.GetComponent<ItemRessources>().energyAmount > 0) ? ScanStatus.Default : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.blueprint:
                    scanStatus = (item.itemDatas.isUsed) ? ScanStatus.Default : ScanStatus.Green;
                    break;
                default:
                    scanStatus = ScanStatus.Default;
                    break;
            }
        }
        else
        {
            // For units: enemies turn red only after reveal, and neutrals turn green if they have
            // been a companion and purple otherwise; before reveal, and for any other faction, the
            // status stays Default.
            switch (unit.unitDatas.unitFaction)
            {
                case Unit.UnitFaction.enemy:
                    scanStatus = (isRevealed) ? ScanStatus.Red : ScanStatus.Default;
                    break;
                case Unit.UnitFaction.neutral:
                    if (isRevealed)
                    {
                        scanStatus = (unit.unitDatas.hasBeenCompanion) ? ScanStatus.Green : ScanStatus.Purple;
                    }
                    else
                    {
                        scanStatus = ScanStatus.Default;
                    }
                    break;
                default:
                    scanStatus = ScanStatus.Default;
                    break;
            }
        }

        statusTweener.Kill();
        switch (scanStatus)
        {
            case ScanStatus.Default:
                // A Default marker follows the text colour, dark while hovered and light
                // otherwise.
                statusTweener = (isSelected) ? statusImage.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.3f).SetEase(Ease.OutCubic) : statusImage.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.3f).SetEase(Ease.OutCubic);
                break;
            case ScanStatus.Green:
                statusTweener = statusImage.DOColor(new Color(0.313f, 0.89f, 0.76f), 0.3f).SetEase(Ease.OutCubic);
                break;
            case ScanStatus.Red:
                statusTweener = statusImage.DOColor(new Color(1f, 0.18f, 0.533f), 0.3f).SetEase(Ease.OutCubic);
                break;
            case ScanStatus.Purple:
                statusTweener = statusImage.DOColor(new Color(0.52f, 0.1f, 0.6f), 0.3f).SetEase(Ease.OutCubic);
                break;
        }
    }

    /// <summary>
    /// Fades the status marker in, but leaves the displayed text, reveal state and status colour to
    /// SetOverState.
    /// </summary>
    public void InitItem(Item _item)
    {
        item = _item;
        strLabel = item.GetItemScanLabel();
        strId = item.GetItemScanId();
        strNote = item.GetItemScanNote();
        statusCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
    }
    public void InitUnit(Unit _unit)
    {
        unit = _unit;
        strLabel = unit.GetUnitScanLabel();
        strId = unit.GetUnitScanId();
        statusCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
    }
    #endregion
}
