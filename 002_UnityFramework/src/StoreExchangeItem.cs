/*
 * Clickable store exchange entry that holds serialized icon and price references. Start calls
 * InitView and then AddEvents, which attaches OnThisClick to the Button on the same GameObject;
 * OnDestroy detaches that same listener.
 */
using UnityEngine;
using UnityEngine.UI;


public class StoreExchangeItem : MonoBehaviour
{
    [SerializeField] private Image _hotIcon;
    [SerializeField] private Image _newIcon;
    [SerializeField] private Image _haveBuyedIcon;
    [SerializeField] private Image _moneyIcon;
    [SerializeField] private Text _moneyLabel;

    public StoreExchangeItem()
    {
    }

    void Start()
    {
        InitView();
        AddEvents();
    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }

    private void UpdateView()
    {
    }

    private void AddEvents()
    {
        // Needs a Button component on this same GameObject.
        GetComponent<Button>().onClick.AddListener(OnThisClick);
    }

    private void RemoveEvents()
    {
        GetComponent<Button>().onClick.RemoveListener(OnThisClick);
    }

    private void OnThisClick()
    {
    }
}
