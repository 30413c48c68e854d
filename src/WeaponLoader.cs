/*
 * Sets up the player's two weapon slots when the scene wakes. It reads each slot's id from
 * Player.Instance, loads the matching Weapon prefab from Resources, instantiates it inactive under
 * CharacterContainer, and calls Init with that slot's ammo UI plus the shared shoot-button and
 * aiming references. It then sets each slot's portrait and alpha to show whether the slot holds a
 * weapon, and hides the switch button unless both do. Finally it stores the weapons and enemy
 * manager back on Player.Instance. A negative id marks an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WeaponLoader : MonoBehaviour {
    public Animator CharacterController;
    public Crosshair Crosshair;
    public WeaponRendering WeaponRendering;
    public EnemyManager2D EnemyManager2D;
    public Transform RecoilPivot;
    public Transform CharacterContainer;
    public Sprite[] WeaponSprites;
    public Sprite NoWeaponSprite;
    public CanvasGroup AmmoGroup0;
    public CanvasGroup AmmoGroup1;
    public CanvasGroup AmmoActiveGroup0;
    public CanvasGroup AmmoActiveGroup1;
    public Image AmmoPortrait0;
    public Image AmmoPortrait1;
    public Slider AmmoSlider0;
    public Slider AmmoSlider1;
    public TextMeshProUGUI AmmoText0;
    public TextMeshProUGUI AmmoText1;
    public CanvasGroup ShootButtonShootGroup;
    public CanvasGroup ShootButtonReloadGroup;
    public RectTransform ShootButtonReloadAnimatedPart;
    public CanvasGroup ShootButtonReloadAnimatedPart0;
    public CanvasGroup ShootButtonReloadAnimatedPart1;
    public FireSelector FireSelector;
    public GameObject WeaponSwitchButton;

    public bool DebugAccuracy;

    private int weapon0Id = 0;
    private int weapon1Id = 1;
    private Weapon weapon0;
    private Weapon weapon1;

    void Awake() {
        // Runs before Player's weapon and enemy-manager fields are reassigned at the end of this
        // method.
        Player.Instance.ClearReferences();
        EnemyManager2D = GameObject.FindObjectOfType<EnemyManager2D>();
        weapon0Id = Player.Instance.Weapon0Id;
        weapon1Id = Player.Instance.Weapon1Id;
        // If both slots are empty, slot 1 is forced to id 1, so at least one weapon is always
        // loaded while slot 0 stays empty. For example, ids -1 and -1 become -1 and 1.
        if (weapon0Id < 0 && weapon1Id < 0) {
            weapon1Id = 1;
        }

        if (weapon0Id >= 0) {
            // The slot id indexes WeaponLibrary.Order, and the value there names the prefab path.
            // For example, id 2 with Order[2] = 5 loads "Weapons/5".
            int id = Player.Instance.WeaponLibrary.Order[weapon0Id];
            Weapon prefab = Resources.Load<Weapon>("Weapons/" + id);
            weapon0 = Instantiate(prefab);
        }

        if (weapon1Id >= 0) {
            int id = Player.Instance.WeaponLibrary.Order[weapon1Id];
            Weapon prefab = Resources.Load<Weapon>("Weapons/" + id);
            weapon1 = Instantiate(prefab);
        }
        if (weapon0Id >= 0) {
            weapon0.transform.SetParent(CharacterContainer, false);
        }
        if (weapon1Id >= 0) {
            weapon1.transform.SetParent(CharacterContainer, false);
        }
        if (weapon0Id >= 0) {
            // Both weapons start inactive, and nothing in this method activates either one.
            weapon0.gameObject.SetActive(false);
        }
        if (weapon1Id >= 0) {
            weapon1.gameObject.SetActive(false);
        }
        if (weapon0 != null) {
            // Each weapon gets its own slot's active group, slider and text, while the
            // shoot-button parts are shared by both slots.
            weapon0.Init(weapon0Id, CharacterController,  Crosshair, EnemyManager2D, RecoilPivot, AmmoActiveGroup0, AmmoSlider0, AmmoText0,
                ShootButtonShootGroup, ShootButtonReloadGroup, ShootButtonReloadAnimatedPart, ShootButtonReloadAnimatedPart0, ShootButtonReloadAnimatedPart1);
        }
        if (weapon1 != null) {
            weapon1.Init(weapon1Id, CharacterController, Crosshair, EnemyManager2D, RecoilPivot, AmmoActiveGroup1, AmmoSlider1, AmmoText1,
                ShootButtonShootGroup, ShootButtonReloadGroup, ShootButtonReloadAnimatedPart, ShootButtonReloadAnimatedPart0, ShootButtonReloadAnimatedPart1);
        }

        if (weapon0 != null) {
            // The portrait is picked by the same Order value that chose the prefab.
            AmmoPortrait0.sprite = WeaponSprites[WeaponLibrary.Instance.Order[weapon0Id]];
            AmmoPortrait0.SetNativeSize();
            AmmoGroup0.alpha = 1;
            AmmoActiveGroup0.alpha = 0.25f;
        } else {
            // An empty slot shows the placeholder at a fixed 32x32 and hides its ammo text. Its
            // alphas are the reverse of a filled slot: 0.25 on the group and 1 on the active
            // group.
            AmmoPortrait0.sprite = NoWeaponSprite;
            AmmoPortrait0.rectTransform.sizeDelta = new Vector2(32, 32);
            AmmoGroup0.alpha = 0.25f;
            AmmoActiveGroup0.alpha = 1;
            AmmoText0.gameObject.SetActive(false);
        }
        if (weapon1 != null) {
            AmmoPortrait1.sprite = WeaponSprites[WeaponLibrary.Instance.Order[weapon1Id]];
            AmmoPortrait1.SetNativeSize();
            AmmoGroup1.alpha = 1;
            AmmoActiveGroup1.alpha = 0.25f;
        } else {
            AmmoPortrait1.sprite = NoWeaponSprite;
            AmmoPortrait1.rectTransform.sizeDelta = new Vector2(32, 32);
            AmmoGroup1.alpha = 0.25f;
            AmmoActiveGroup1.alpha = 1;
            AmmoText1.gameObject.SetActive(false);
        }

        // Switching only makes sense when both slots hold a weapon.
        if (weapon0Id < 0 || weapon1Id < 0) {
            WeaponSwitchButton.SetActive(false);
        }
        // An empty slot is stored as null.
        Player.Instance.Weapon0 = weapon0;
        Player.Instance.Weapon1 = weapon1;

        Player.Instance.EnemyManager2D = EnemyManager2D;
    }

    
}
