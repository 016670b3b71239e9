/*
 * Checks two shared-library helpers: a server password hash accepts only the password it was made
 * from, and login-policy settings survive a conversion to CoreUtil.LoginSystemInf and back.
 */
using NoahSystemCS_SharedLib;
using Xunit;

public class SharedLibTests
{
    [Fact]
    public void ServerHashValidatesOnlyTheRightPassword()
    {
        string hash = PasswordHash.CreateServerHash("s3cret!");

        Assert.True(PasswordHash.ValidatePassword("s3cret!", hash));
        Assert.False(PasswordHash.ValidatePassword("wrong", hash));
        // A string that is not a hash must give false; an exception here would fail the test just
        // as a true result would.
        Assert.False(PasswordHash.ValidatePassword("s3cret!", "not a hash"));
    }

    [Fact]
    public void LoginSystemInfConvertsBothWays()
    {
        Noah4LoginSystemInf n4 = new Noah4LoginSystemInf
        {
            LoginSystemEnabled = true,
            LockAccountAfterBadAtempts = 3,
            PasswordNeverExpires = false,
            PasswordExpiresAfter = 90,
            ForcePasswordChange = true,
            PasswordReminder = false,
            ForceStrongPassword = true
        };

        CoreUtil.LoginSystemInf lsi = Util.FromNoah4LoginSystemInf(n4);
        Assert.True(lsi.LoginSystemEnabled);
        Assert.Equal(3, lsi.LockAccountAfterBadAtempts);
        Assert.Equal(90, lsi.PasswordExpiresAfter);

        // The return trip checks all seven properties, including the four the forward check does
        // not assert.
        Noah4LoginSystemInf back = Util.ToNoah4LoginSystemInf(lsi);
        Assert.Equal(n4.LoginSystemEnabled, back.LoginSystemEnabled);
        Assert.Equal(n4.LockAccountAfterBadAtempts, back.LockAccountAfterBadAtempts);
        Assert.Equal(n4.PasswordNeverExpires, back.PasswordNeverExpires);
        Assert.Equal(n4.PasswordExpiresAfter, back.PasswordExpiresAfter);
        Assert.Equal(n4.ForcePasswordChange, back.ForcePasswordChange);
        Assert.Equal(n4.PasswordReminder, back.PasswordReminder);
        Assert.Equal(n4.ForceStrongPassword, back.ForceStrongPassword);
    }
}
