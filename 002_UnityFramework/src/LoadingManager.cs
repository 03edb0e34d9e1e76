/*
 * Singleton that opens a loading screen bound to a progress command and tracks each open command.
 * Show subscribes to the command's completion and stores it. OnCommandComplete then unsubscribes
 * it and drops it from the list.
 */
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;
using System.Collections.Generic;

[MonoSingletonPath("[Game]/LoadingManager")]
public class LoadingManager : ManagerBase, ISingleton
{
    public static LoadingManager Instance
    {
        get { return MonoSingletonProperty<LoadingManager>.Instance; }
    }

    private List<ProgressableCommandBase> _commands = new List<ProgressableCommandBase>();

    /// <summary>
    /// SIMPLE opens the LoadingSimple UI and any other type opens Loading. The command reaches the
    /// UI under the "command" key. Callers keep the returned command to pass to Hide.
    /// </summary>
    public ProgressableCommandBase Show(LoadingType type = LoadingType.SIMPLE, ProgressableCommandBase pCommand = null, Callback<UIBase> callback = null)
    {
        if (pCommand == null)
        {
            pCommand = new ProgressableCommandBase();
        }

        UIIntent intent;
        if (type == LoadingType.SIMPLE)
        {
            intent = new UIIntent(EUITYPE.LoadingSimple);
        }
        else
        {
            intent = new UIIntent(EUITYPE.Loading);
        }

        intent.PutExtra("command", pCommand);
        intent.LoadDoneCallback = callback;

        UIManager.Instance.OpenUI(intent);

        pCommand.OnCommandComplete += OnCommandComplete;

        _commands.Add(pCommand);

        return pCommand;
    }

    /// <summary>
    /// The command leaves _commands only through the OnCommandComplete subscription made in Show.
    /// </summary>
    public ProgressableCommandBase Hide(ProgressableCommandBase pCommand)
    {
        pCommand.Complete();
        return pCommand;
    }

    public void HideAll()
    {
        // OnCommandComplete is called directly after Complete so the head is removed on every pass
        // and the loop ends. If the event also fired, the second Remove and unsubscribe find
        // nothing and change nothing.
        while (_commands.Count > 0)
        {
            ProgressableCommandBase tcommand = _commands[0];
            tcommand.Complete();
            OnCommandComplete(tcommand);
        }
    }

    void OnCommandComplete(object obj)
    {
        ProgressableCommandBase command = obj as ProgressableCommandBase;

        command.OnCommandComplete -= OnCommandComplete;

        _commands.Remove(command);
    }

    public void OnSingletonInit()
    {
    }
}
