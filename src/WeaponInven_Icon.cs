/*
 * Inventory icon for one weapon: on selection it stores WeaponIndex as SelectWeapon, lets
 * UI_OutGame clear other selections and refresh info and ownership, then shows its own mark.
 */
using UnityEngine;

public class WeaponInven_Icon : MonoBehaviour {

    public int WeaponIndex;
    public UISprite WeaponImage;
    public GameObject Lock;

    public GameObject Select;

    public void Select_Weapon() {

        string key = "Weapon_Own_" + WeaponIndex;
        ES2.Save(WeaponIndex, "SelectWeapon");
        UI_OutGame.Instance.SelectFalseWeaponInven();
        UI_OutGame.Instance.DisPlayWeaponInfo(WeaponIndex);
        UI_OutGame.Instance.Check_WeaponOwn(WeaponIndex);
        Select.SetActive(true);
    }
}
