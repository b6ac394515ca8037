using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Calls a cloud function at once; a coroutine polls IsDone each frame.
/// </summary>
public class ParseCloudCallWaiter<T>
{
    private Task<T> m_task;

    public ParseCloudCallWaiter(string function, IDictionary<string, object> parameters)
    {
        m_task = ParseCloud.CallFunctionAsync<T>(function, parameters);
    }

    public bool IsDone()
    {
        return m_task.IsCompleted;
    }

    public bool IsError()
    {
        return m_task.IsFaulted || m_task.IsCanceled;
    }

    public T GetResult()
    {
        return m_task.Result;
    }
}
