/*
 * Wraps the callback-based task-board request in an awaitable Task.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityFramework;

public static class TaskSystem
{
    public static async Task<TaskData> GetTaskList()
    {
        var promise = new TaskCompletionSource<TaskData>();
        // A logged-out user gets null at once, without any network request.
        if (ProxyPlayer.Instance.IsLogin)
        {
            ProxyTask.Instance.GetTaskBoardInfo(() =>
            {
                // The result is whatever ProxyTask holds when its callback fires. The task stays
                // pending until that callback runs.
                promise.TrySetResult(ProxyTask.Instance.TaskData);
            });
        }
        else
        {
            promise.TrySetResult(null);
        }
        return await promise.Task;
    }
}
