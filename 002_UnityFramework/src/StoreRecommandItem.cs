/*
 * Recommended store item that shows one image. Start calls InitView and then AddEvents, which
 * hooks OnThisClick to the Button on this GameObject; OnDestroy removes that same listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreRecommandItem : MonoBehaviour
{
    [SerializeField] private Image _itemImg;

    public StoreRecommandItem()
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
