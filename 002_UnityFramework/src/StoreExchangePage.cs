/*
 * Store exchange page that holds serialized prefabs for recommended and regular items, a list
 * container, two recommended item references and a list of exchange items. Start runs InitView and
 * then AddEvents, and OnDestroy runs RemoveEvents.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreExchangePage : MonoBehaviour
{
    [SerializeField] private GameObject _recItemPrefab;
    [SerializeField] private GameObject _itemPrefab;

    private StoreRecommandItem _recommandItem1;
    private StoreRecommandItem _recommandItem2;
    private List<StoreExchangeItem> _exchangeItems;
    [SerializeField] private GameObject _listContainer;
    
    public StoreExchangePage()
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
    }

    private void RemoveEvents()
    {
    }
}
