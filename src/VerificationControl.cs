using System.Threading;

/// <summary>
/// Class that represents a verification control.
/// </summary>
public class VerificationControl
{
    /// <summary>
    /// Cancellation token source.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;

    /// <summary>
    /// Starts the verification.
    /// </summary>
    public void StartVerification()
    {
        // Create a new cancellation token source
        cancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Cancels the verification operation.
    /// </summary>
    public void CancelVerification()
    {
        // Does nothing before StartVerification. Pause cancels the same way, so the token does not
        // show which one happened.
        cancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// Pauses the control.
    /// </summary>
    public void PauseVerification()
    {
        // Cancel the cancellation token source
        cancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// Resumes the verification process.
    /// </summary>
    /// <remarks>
    /// This method resumes the verification process by disposing the current cancellation token source and creating a new one.
    /// </remarks>
    public void ResumeVerification()
    {
        // Dispose the current cancellation token source and create a new one
        if (cancellationTokenSource != null)
        {
            // With no source yet this does nothing, and GetCancellationToken keeps returning
            // CancellationToken.None.
            cancellationTokenSource.Dispose();
            // Tokens fetched earlier stay cancelled. Callers must fetch a new token after
            // resuming.
            cancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Gets the cancellation token.
    /// </summary>
    /// <returns>The cancellation token.</returns>
    /// <remarks>
    /// This method returns the cancellation token associated with the current instance of the class.
    /// If the token has not been set, it returns <see cref="CancellationToken.None" />.
    /// </remarks>
    public CancellationToken GetCancellationToken()
    {
        // Return the cancellation token
        return cancellationTokenSource?.Token ?? CancellationToken.None;
    }
}
