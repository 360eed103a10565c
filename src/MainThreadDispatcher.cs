using System.Threading;

/// <summary>
/// Provides a mechanism to post actions through a synchronization context.
/// </summary>
public class MainThreadDispatcher
{
    // Создаем контекст синхронизации
    // It is the context of the thread that first uses the class, or the base one when that thread
    // has none.
    private static readonly SynchronizationContext _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();

    /// <summary>
    /// Posts the specified action to the synchronization context for execution.
    /// </summary>
    /// <param name="action">The action to be executed.</param>
    public static void Dispatch(System.Action action)
    {
        // The action runs on the captured context's thread; the base context posts it to the
        // thread pool.
        _syncContext.Post(_ => action(), null);
    }
}
