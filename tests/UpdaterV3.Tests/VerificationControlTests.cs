/*
 * Checks that VerificationControl's token is cancelled only after StartVerification, and that
 * ResumeVerification hands out a token that is not cancelled.
 */
using Xunit;

public class VerificationControlTests
{
    [Fact]
    public void Cancel_AfterStartCancelsTheToken_AndResumeGivesAFreshOne()
    {
        var verificationControl = new VerificationControl();
        verificationControl.StartVerification();

        verificationControl.CancelVerification();
        Assert.True(verificationControl.GetCancellationToken().IsCancellationRequested);

        // A CancellationToken can't be un-cancelled, so Resume must supply a new one, which is why
        // the token is fetched again below.
        verificationControl.ResumeVerification();
        Assert.False(verificationControl.GetCancellationToken().IsCancellationRequested);
    }

    [Fact]
    public void Cancel_BeforeStartDoesNothing()
    {
        var verificationControl = new VerificationControl();

        verificationControl.CancelVerification();

        Assert.False(verificationControl.GetCancellationToken().IsCancellationRequested);
    }
}
