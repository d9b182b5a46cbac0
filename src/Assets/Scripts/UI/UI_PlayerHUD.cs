using UnityEngine;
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

    private void Awake()
    {
        instance = this;
    }

    public void InitSelectedUI(Unit unit, Building building, bool showAbility)
    {
        selectedPanel.SetActive(true);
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
