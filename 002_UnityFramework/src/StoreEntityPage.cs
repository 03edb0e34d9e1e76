/*
 * Store page component: Start runs InitView and then AddEvents, and OnDestroy runs RemoveEvents
 * when the object is destroyed.
 */
using UnityEngine;

public class StoreEntityPage : MonoBehaviour
{
    public StoreEntityPage()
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
