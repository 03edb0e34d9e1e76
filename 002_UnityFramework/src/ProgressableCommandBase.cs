/// <summary>
/// Base for long-running commands that a progress UI can observe. Subclasses override Start and
/// Stop. NotifyProgress forwards a percent to OnCommandProgress, and Complete sets Percent to 100
/// and then passes the command itself to OnCommandComplete.
/// </summary>
public class ProgressableCommandBase
{
    public delegate void ProgressCallback(int percent);
    public delegate void CompleteCallback(object obj);

    public ProgressCallback OnCommandProgress;
    public CompleteCallback OnCommandComplete;

    public int Percent { get; private set; }

    public virtual void Start()
    {

    }

    public virtual void Stop()
    {

    }

    public virtual void NotifyProgress(int percent)
    {
        if (OnCommandProgress != null)
        {
            OnCommandProgress.Invoke(percent);
        }

        // Percent is stored after the callback, so a progress handler that reads Percent still
        // sees the previous value.
        Percent = percent;
    }

    public virtual void Complete()
    {
        Percent = 100;

        if (OnCommandComplete != null)
        {
            OnCommandComplete.Invoke(this);
        }
    }
}
