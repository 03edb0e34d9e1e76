/*
 * Shows whether a level is available. The caller sets the bought and downloaded flags, and
 * SetLevel stores the level and sets the "haveBuyOrDownload" controller to "true" if either flag
 * is set, otherwise to "false".
 */
using UnityEngine;
using UnityEngine.UI;
public class LevelToggle : MonoBehaviour
{
    private int _level;
    private Controller _haveBuyOrDownloadController;
    private bool _haveBuyed = false;
    private bool _haveRes = false;
    void Awake()
    {
        InitView();
        AddEvents();
    }



    void OnDestroy()
    {
        RemoveEvents();
    }

    void InitView()
    {
        _haveBuyOrDownloadController = ControllerUtil.GetController(transform, "haveBuyOrDownload");
    }

    void UpdateView()
    {
        if (HaveBuyed() || HaveDownedResources())
        {
            _haveBuyOrDownloadController.SetSelectedState("true");
        }
        else
        {
            _haveBuyOrDownloadController.SetSelectedState("false");
        }
    }

    void AddEvents()
    {

    }

    void RemoveEvents()
    {

    }

    public void SetHaveResKey(bool haveDownedRes)
    {
        _haveRes = haveDownedRes;
    }

    public void SetPayed(bool payed)
    {
        _haveBuyed = payed;
    }

    /// <summary>
    /// The flags are only read in UpdateView, so SetPayed and SetHaveResKey must be called before
    /// SetLevel for the view to reflect them.
    /// </summary>
    public void SetLevel(int level)
    {
        _level = level;
        UpdateView();
    }

    bool HaveBuyed()
    {
        return _haveBuyed;
    }

    bool HaveDownedResources()
    {
        return _haveRes;
    }
}
