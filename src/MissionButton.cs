/*
 * Drives one map-location button: ChangeType redraws it for one of five states (locked, playable,
 * current, conquered, final phase) from the numbers it is given, and a click either opens location
 * info or toggles selection. Selection is shared through the static CurrentlySelected, so
 * selecting one button deselects the one before it. The chosen button, or null, is then passed on
 * to MissionContent. The location id comes from the button's place among its siblings, so the
 * order of buttons in the hierarchy decides their ids and labels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class MissionButton : MonoBehaviour
{
    public MissionContent MissionContent;

    public Image MissionLayer0Image, MissionLayer1Image, LevelsLayer0Image, LevelsLayer1Image;
    public Image BackroundImage, IconImage;

    public TextMeshProUGUI IdLabel;

    public Sprite LockSprite, CurrentAreaSprite, UnderControlSprite, UnderAttackSprite, FinalSprite, FinalSmallSprite;

    public Color RegularColor, LockedColor;

    /// <summary>
    /// Holds the single selected button across all instances. SelectMission(true) replaces it, and
    /// OnDestroy clears it when it points at the button being destroyed.
    /// </summary>
    public static MissionButton CurrentlySelected = null;

    private static Color colorRed = new Color(1, 0.5f, 0.5f);

    Button myButton;

    bool selected;
    int locationId;
    /// <summary>
    /// Stays -1 until ChangeType runs. That value matches no switch case and neither click branch,
    /// so ToggleSelect treats the button as selectable.
    /// </summary>
    int missionType = -1;
    /// <summary>
    /// Set by ChangeType in the conquered state from its value argument, where above zero means the
    /// attack look is shown. Writing it through the property changes no visuals until ChangeType
    /// runs again.
    /// </summary>
    int underAttack;

    public int LocationId { get { return locationId; } }
    public int MissionType { get { return missionType; } }
    public int UnderAttack { get { return underAttack; } set { underAttack = value; } }

    void Awake()
    {
        myButton = GetComponent<Button>();
        // Ids are zero-based sibling indexes and the label shows them one-based, so the third
        // child gets id 2 and label 3.
        locationId = transform.GetSiblingIndex();
        IdLabel.text = (locationId + 1).ToString();
    }

    void OnDestroy()
    {
        if (CurrentlySelected == this) { CurrentlySelected = null; }
        MissionContent = null;
    }

    /// <summary>
    /// Playable and final-phase buttons open location info instead of selecting. The second
    /// argument is true only when a cap is set and equals this location. Other states flip the
    /// selection and pass this button, or null after deselecting, to MissionContent.
    /// </summary>
    public void ToggleSelect()
    {
        AudioManager.Instance.PlayClickSound();

        if (missionType == 1 || missionType == 4)
        {
            MissionContent.NewLocationInfoBtn(missionType == 4, Player.Instance.CappedAreaId >= 0 && Player.Instance.CappedAreaId == locationId);
        }
        else
        {
            SelectMission(!selected);
            MissionContent.SelectMission(selected ? this : null);
        }
    }

    /// <summary>
    /// Only selecting touches the shared field, and it deselects the previous holder first.
    /// Deselecting leaves CurrentlySelected as it is.
    /// </summary>
    void SelectMission(bool value)
    {
        selected = value;

        if (selected)
        {
            if (CurrentlySelected != null && CurrentlySelected != this)
            {
                CurrentlySelected.SelectMission(false);
            }
            CurrentlySelected = this;
        }
    }

    /// <summary>
    /// Redraws the button for state type. value and maxValue feed the first fill bar, and value2
    /// and maxValue2 feed the second. value also picks a variant in the locked, current and
    /// conquered states, and id is used only for the cap check.
    /// </summary>
    public void ChangeType(int id, int type, int value = -1, int maxValue = 5, float value2 = -1, float maxValue2 = 5)
    {
        // A repeated call for an area already current returns early, unless it marks the area
        // finished, so its pulsing icon tween is not restarted.
        if (missionType == type && missionType == 2 && value <= 0)
        {
            return;
        }

        missionType = type;

        // True when a cap is set and id is at or past it. With cap 5, ids 5 and up count as capped
        // and 4 does not; with cap -1, none do.
        var isCapped = Player.Instance.CappedAreaId >= 0 ? id >= Player.Instance.CappedAreaId : false;

        // Each call first hides every layer and resets colours, label alpha, scale and tween, so
        // each case below only turns on what it shows.
        IconImage.gameObject.SetActive(false);
        MissionLayer0Image.gameObject.SetActive(false);
        MissionLayer1Image.gameObject.SetActive(false);
        LevelsLayer0Image.gameObject.SetActive(false);
        LevelsLayer1Image.gameObject.SetActive(false);
        IconImage.color = RegularColor;
        BackroundImage.color = Color.white;

        IdLabel.alpha = 1;

        // Kills the pulsing scale tween of the current state before the scale is reset, so a state
        // change never leaves the icon pulsing or shrunk.
        IconImage.transform.DOKill();
        IconImage.transform.localScale = Vector3.one;

        switch (missionType)
        {
            case 0: // Locked
                myButton.interactable = false;
                IconImage.gameObject.SetActive(true);

                // A negative value draws the lock with a dimmed label. Zero or more shows the
                // finished sprite and hides the number.
                if (value < 0)
                {
                    IconImage.sprite = LockSprite;
                    IconImage.color = LockedColor;
                    IdLabel.alpha = 0.5f;
                }
                else
                {
                    IconImage.sprite = FinalSprite;
                    IdLabel.alpha = 0f;
                }

                IconImage.SetNativeSize();
                break;

            case 1: // Playable
                myButton.interactable = true;
                IconImage.gameObject.SetActive(true);
                IconImage.sprite = LockSprite;
                IconImage.SetNativeSize();
                if (isCapped)
                {
                    IconImage.color = LockedColor;
                }

                if (value >= 0)
                {
                    // Overrides the native size just set, giving the lock a fixed 20 by 50 box
                    // next to the bars.
                    IconImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(20, 50);

                    MissionLayer0Image.gameObject.SetActive(true);
                    MissionLayer1Image.gameObject.SetActive(true);
                    LevelsLayer0Image.gameObject.SetActive(true);
                    LevelsLayer1Image.gameObject.SetActive(true);

                    // Ratios are clamped only from above: value 3 of 5 fills 0.6, and value2 7.5
                    // of 5 fills 1.
                    if (value > maxValue) { value = maxValue; }
                    var fillRatio = (float)value / maxValue;

                    if (value2 > maxValue2) { value2 = maxValue2; }
                    var fillRatio2 = value2 / maxValue2;

                    MissionLayer1Image.fillAmount = fillRatio;
                    LevelsLayer1Image.fillAmount = fillRatio2;
                }
                break;

            case 2: // Current
                IconImage.gameObject.SetActive(true);

                // A positive value marks the current area as finished: not clickable, final
                // sprite, no number. Otherwise the icon pulses between full and 0.75 scale every
                // half second until the next ChangeType kills it.
                if (value > 0)
                {
                    myButton.interactable = false;
                    IconImage.sprite = FinalSprite;
                    IconImage.SetNativeSize();
                    IdLabel.alpha = 0f;
                }
                else
                {
                    myButton.interactable = true;

                    IconImage.sprite = CurrentAreaSprite;
                    IconImage.SetNativeSize();
                    IconImage.transform.DOScale(0.75f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                }
                break;

            case 3: // Conquered
                // Stores the attack flag so the UnderAttack property reflects the last conquered
                // redraw.
                underAttack = value;
                myButton.interactable = true;
                IconImage.gameObject.SetActive(true);
                IconImage.sprite = UnderControlSprite;
                IconImage.SetNativeSize();
                if (underAttack > 0)
                {
                    BackroundImage.color = colorRed;
                    IconImage.sprite = UnderAttackSprite;
                }
                break;

            case 4: // Final phase
                myButton.interactable = true;
                IconImage.gameObject.SetActive(true);
                IconImage.sprite = FinalSmallSprite;
                IconImage.SetNativeSize();
                IdLabel.alpha = 0f;

                // Shows the same bars as the playable state, but a negative value shows both bars
                // full instead of leaving them hidden.
                if (value >= 0)
                {
                    MissionLayer0Image.gameObject.SetActive(true);
                    MissionLayer1Image.gameObject.SetActive(true);
                    LevelsLayer0Image.gameObject.SetActive(true);
                    LevelsLayer1Image.gameObject.SetActive(true);

                    if (value > maxValue) { value = maxValue; }
                    var fillRatio = (float)value / maxValue;

                    if (value2 > maxValue2) { value2 = maxValue2; }
                    var fillRatio2 = value2 / maxValue2;

                    MissionLayer1Image.fillAmount = fillRatio;
                    LevelsLayer1Image.fillAmount = fillRatio2;
                }
                else
                {
                    MissionLayer0Image.gameObject.SetActive(true);
                    MissionLayer1Image.gameObject.SetActive(true);
                    LevelsLayer0Image.gameObject.SetActive(true);
                    LevelsLayer1Image.gameObject.SetActive(true);

                    MissionLayer1Image.fillAmount = 1f;
                    LevelsLayer1Image.fillAmount = 1f;
                }
                break;
        }
    }

    /// <summary>
    /// Clears the selected flag on the current holder only. It leaves CurrentlySelected set and
    /// does not inform MissionContent.
    /// </summary>
    public static void DeselectMission()
    {
        if (CurrentlySelected != null)
        {
            CurrentlySelected.SelectMission(false);
        }
    }
}
