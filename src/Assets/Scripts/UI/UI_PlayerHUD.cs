/*
 * Fills the selection panel with the selected unit's or building's name and, for a unit,
 * optionally its ability sprite. Building and others reach this machine's panel through instance.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.UI;

public class UI_PlayerHUD : MonoBehaviour
{
    //--------------------------------------------------------------------------

    public static UI_PlayerHUD instance;

    [Header("References")]
    [SerializeField] private GameObject selectedPanel;
    [SerializeField] private Text selectedName;
    [SerializeField] private Image abilityImage;

    //--------------------------------------------------------------------------

    private void Start()
    {
        // Every player's object has a HUD; only the local player's is this machine's
        if (GetComponentInParent<NetworkObject>().IsLocalPlayer)
        {
            instance = this;
        }
    }

    public void InitSelectedUI(Unit unit, Building building, bool showAbility)
    {
        selectedPanel.SetActive(true);
        // A non-null unit wins; otherwise building must be set. With showAbility true the unit
        // must be set too, since its sprite is read.
        selectedName.text = unit != null ? unit.unitName : building.buildingName;

        abilityImage.gameObject.SetActive(showAbility);
        if (showAbility)
        {
            abilityImage.sprite = unit.abilityImage;
        }
    }

    public void DeInitSelectedUI()
    {
        selectedPanel.SetActive(false);
    }

    //--------------------------------------------------------------------------
}
