/*
 * Checks that MainThreadDispatcher captures the SynchronizationContext current on the thread that
 * first uses it and posts the action there.
 */
using System.Threading;
using Xunit;

public class MainThreadDispatcherTests
{
    [Fact]
    public void Dispatch_PostsToTheContextOfTheThreadThatFirstUsesIt()
    {
        SynchronizationContext previous = SynchronizationContext.Current;
        var mainContext = new RecordingContext();
        // Installed before the first Dispatch call so the dispatcher picks up mainContext; it is
        // restored in finally so later tests run with the previous context.
        SynchronizationContext.SetSynchronizationContext(mainContext);
        try
        {
            bool ran = false;
            MainThreadDispatcher.Dispatch(() => ran = true);

            Assert.Equal(1, mainContext.Posts);
            // ran is already true here because RecordingContext runs the callback inside Post.
            Assert.True(ran);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    /// <summary>
    /// Stands for the main thread's context: it counts each post and runs it at once.
    /// </summary>
    private class RecordingContext : SynchronizationContext
    {
        public int Posts;

        public override void Post(SendOrPostCallback d, object state)
        {
            Posts++;
            d(state);
        }
    }
}
