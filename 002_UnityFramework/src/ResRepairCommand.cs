/// <summary>
/// Command whose constructor discards its argument and whose Start and Stop only call the base.
/// </summary>
public class ResRepairCommand : ProgressableCommandBase
{
    public ResRepairCommand(object data)
    {

    }

    public override void Start()
    {
        base.Start();
    }

    public override void Stop()
    {
        base.Stop();
    }
}
