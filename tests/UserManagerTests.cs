/*
 * Exercises UserManager and the administration view models against an in-memory NoahServer: adding
 * and validating users, how passwords are stored and changed, the strong-password rule, and saving
 * role rights and logon policy. xUnit builds a new class instance per test, so the constructor
 * gives every test an empty server. AddUser stores a user with PutUser and then fetches it again
 * through ValidateUser, so tests work with the stored copy and its assigned Id and Role.
 */
using System;
using System.Linq;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.UserAdministration.ViewModel;
using Xunit;

public class UserManagerTests
{
    private readonly UserManager.UserManager _userManager;

    public UserManagerTests()
    {
        // Replaces the static server, which the user manager writes users into, as the direct read
        // of NoahServer.Instance.Users shows.
        NoahServer.Instance = new NoahServer();
        _userManager = new UserManager.UserManager(new BusinessAPI());
    }

    private UserManager.User AddUser(string initials, string password, RoleID role)
    {
        DateTime now = DateTime.Now;
        // CreateDate and LastChangedPswd get the same instant, which the password-change test
        // relies on when it expects LastChangedPswd to grow past CreateDate.
        _userManager.PutUser(new UserManager.User { Initials = initials, UserName = initials, Name = initials, Password = password, UserActive = true, CreateDate = now, LastChangedPswd = now, Role = _userManager.GetUserRole(role) });
        return _userManager.ValidateUser(initials, password, true);
    }

    [Fact]
    public void ValidateUserAcceptsOnlyTheActiveUsersPassword()
    {
        UserManager.User user = AddUser("JD", "Secret12", RoleID.Level1);

        Assert.Equal(RoleID.Level1, user.Role.RoleID);
        // The stored password differs from the plain text, so PutUser does not keep the password
        // as given.
        Assert.NotEqual("Secret12", NoahServer.Instance.Users[0].Password);
        Assert.Null(_userManager.ValidateUser("JD", "wrong", true));
        // Empty initials give null even with password checking off.
        Assert.Null(_userManager.ValidateUser("", "", false));
        // With the flag false, a wrong password still returns the user, so that flag decides
        // whether the password is checked at all.
        Assert.Equal(user.Id, _userManager.ValidateUser("JD", "wrong", false).Id);

        user.UserActive = false;
        _userManager.PutUser(user);
        // An inactive user is refused even with the right password.
        Assert.Null(_userManager.ValidateUser("JD", "Secret12", true));
    }

    [Fact]
    public void PutUserKeepsThePasswordUnlessANewOneIsGiven()
    {
        UserManager.User user = AddUser("JD", "Secret12", RoleID.Level2);

        user.Name = "John Doe";
        // Saving without assigning a new Password must leave the old password valid, as the next
        // assertion checks.
        _userManager.PutUser(user);
        Assert.Equal("John Doe", _userManager.ValidateUser("JD", "Secret12", true).Name);

        user.Password = "Other123";
        _userManager.PutUser(user);
        Assert.Null(_userManager.ValidateUser("JD", "Secret12", true));
        Assert.NotNull(_userManager.ValidateUser("JD", "Other123", true));
    }

    [Fact]
    public void StrongPasswordNeedsLengthUpperLowerAndDigit()
    {
        Assert.True(_userManager.IsPasswordStrong("Secret12"));
        // Seven characters fail on length alone, even with upper, lower and digit present; each
        // later case has eight characters but lacks one of uppercase, lowercase or a digit.
        Assert.False(_userManager.IsPasswordStrong("Secre12"));
        Assert.False(_userManager.IsPasswordStrong("secret12"));
        Assert.False(_userManager.IsPasswordStrong("SECRET12"));
        Assert.False(_userManager.IsPasswordStrong("Secretxx"));
    }

    [Fact]
    public void PasswordChangeNeedsTheOldPasswordMatchingAndStrongNewOne()
    {
        UserManager.User user = AddUser("JD", "Secret12", RoleID.Level1);
        Assert.Equal(user.CreateDate, user.LastChangedPswd);
        CoreUtil.LoginSystemInf policy = _userManager.GetLoginSystemInf();
        // The strength rule is turned on so that the weak new password further down is refused.
        policy.ForceStrongPassword = true;
        _userManager.SetLoginSystemInf(policy);

        UserManager.ChangePasswordWindowViewModel change = new UserManager.ChangePasswordWindowViewModel(new BusinessAPI(), user.Id) { OldPassword = "wrong", NewPassword = "Better34", ConfirmPassword = "Better34" };
        // Each following attempt corrects one fault of the one before, so each failure message is
        // tied to a single rule: old password, confirmation match, then strength.
        Assert.False(change.ChangePassword());
        Assert.Equal("Wrong user name or password.", change.Message);
        change.OldPassword = "Secret12";
        change.ConfirmPassword = "Better35";
        Assert.False(change.ChangePassword());
        Assert.Equal("The passwords don't match.", change.Message);
        change.NewPassword = change.ConfirmPassword = "weak";
        Assert.False(change.ChangePassword());
        Assert.StartsWith("The password must have at least 8 characters", change.Message);
        change.NewPassword = change.ConfirmPassword = "Better34";
        Assert.True(change.ChangePassword());

        UserManager.User changed = _userManager.ValidateUser("JD", "Better34", true);
        // A successful change moves LastChangedPswd past CreateDate, which AddUser set equal.
        Assert.True(changed.LastChangedPswd > changed.CreateDate);
    }

    [Fact]
    public void AdministrationListsActiveUsersAndSavesRightsAndLogonPolicy()
    {
        UserManager.User admin = AddUser("AD", "Admin123", RoleID.Administrator);
        UserManager.User deleted = AddUser("GO", "Gone1234", RoleID.Level2);
        deleted.UserActive = false;
        _userManager.PutUser(deleted);
        BusinessAPI api = new BusinessAPI();
        // The view model is built on an API whose current user is the administrator just added.
        api.SetCurrentUserID(admin.Id);

        AdminCtrlViewModel administration = new AdminCtrlViewModel(api);
        // Users lists only active users; the deactivated user appears in InactiveUsers instead.
        Assert.Equal("AD", administration.Users.Single().Initials);
        Assert.Equal("GO", administration.InactiveUsers.Single().Initials);

        administration.DeleteData2 = true;
        administration.DisableLoginSystem = false;
        administration.BadLogonAttempts = "3";
        administration.OkCommand.Execute(null);
        // The right set through DeleteData2 is read back from the role at index 2 of GetUserRoles.
        Assert.True(_userManager.GetUserRoles()[2].HasRight(UserRights.DeleteData));
        Assert.True(_userManager.GetLoginSystemInf().LoginSystemEnabled);
        Assert.Equal(3, _userManager.GetLoginSystemInf().LockAccountAfterBadAtempts);
        Assert.False(administration.UnsavedData());
        // An empty attempt count is not stored: after Apply the previous value 3 is still there.
        administration.BadLogonAttempts = "";
        administration.ApplyCommand.Execute(null);
        Assert.Equal(3, _userManager.GetLoginSystemInf().LockAccountAfterBadAtempts);

        // DefaultCommand followed by Apply removes the DeleteData right from that role again.
        administration.DefaultCommand.Execute(null);
        administration.ApplyCommand.Execute(null);
        Assert.False(_userManager.GetUserRoles()[2].HasRight(UserRights.DeleteData));
    }
}
