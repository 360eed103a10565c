using System.Threading;

/// <summary>
/// Provides a mechanism to post actions through a synchronization context.
/// </summary>
public class MainThreadDispatcher
{
    // Создаем контекст синхронизации
    private static readonly SynchronizationContext _syncContext = new SynchronizationContext();

    /// <summary>
    /// Posts the specified action to the synchronization context for execution.
    /// </summary>
    /// <param name="action">The action to be executed.</param>
    public static void Dispatch(System.Action action)
    {
        // The base SynchronizationContext posts to the thread pool, so the action runs later on a
        // pool thread.
        _syncContext.Post(_ => action(), null);
    }
}
