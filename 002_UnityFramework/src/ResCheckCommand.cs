/*
 * Simulates a resource check on the shared CoroutineManager. Every 0.5 s it adds 5 percent, so 20
 * steps reach 100 after about 10 s. It invokes the callbacks directly instead of going through
 * NotifyProgress or Complete, which leaves Percent at 0.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class ResCheckCommand : ProgressableCommandBase
{
    public override void Start()
    {
        base.Start();
        CoroutineManager.Instance.StartCoroutine(StartCheckRes());
    }

    private IEnumerator StartCheckRes()
    {
        int percent = 0;
        while (percent < 100)
        {
            // WaitForSeconds uses scaled time, so a lower Time.timeScale stretches the whole
            // check.
            yield return new WaitForSeconds(0.5f);

            percent += 5;

            if (OnCommandProgress != null)
            {
                OnCommandProgress.Invoke(percent);
            }
        }

        if (OnCommandComplete != null)
        {
            OnCommandComplete.Invoke(this);
        }
        yield return null;
    }

    public override void Stop()
    {
        base.Stop();
    }
}
