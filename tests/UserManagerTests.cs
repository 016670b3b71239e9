using System;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Xunit;

public class UserManagerTests
{
    private readonly UserManager.UserManager _userManager;

    public UserManagerTests()
    {
        NoahServer.Instance = new NoahServer();
        _userManager = new UserManager.UserManager(new BusinessAPI());
    }

    private UserManager.User AddUser(string initials, string password, RoleID role)
    {
        DateTime now = DateTime.Now;
        _userManager.PutUser(new UserManager.User { Initials = initials, UserName = initials, Name = initials, Password = password, UserActive = true, CreateDate = now, LastChangedPswd = now, Role = _userManager.GetUserRole(role) });
        return _userManager.ValidateUser(initials, password, true);
    }

    [Fact]
    public void ValidateUserAcceptsOnlyTheActiveUsersPassword()
    {
        UserManager.User user = AddUser("JD", "Secret12", RoleID.Level1);

        Assert.Equal(RoleID.Level1, user.Role.RoleID);
        Assert.NotEqual("Secret12", NoahServer.Instance.Users[0].Password);
        Assert.Null(_userManager.ValidateUser("JD", "wrong", true));
        Assert.Null(_userManager.ValidateUser("", "", false));
        Assert.Equal(user.Id, _userManager.ValidateUser("JD", "wrong", false).Id);

        user.UserActive = false;
        _userManager.PutUser(user);
        Assert.Null(_userManager.ValidateUser("JD", "Secret12", true));
    }

    [Fact]
    public void PutUserKeepsThePasswordUnlessANewOneIsGiven()
    {
        UserManager.User user = AddUser("JD", "Secret12", RoleID.Level2);

        user.Name = "John Doe";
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
        Assert.False(_userManager.IsPasswordStrong("Secre12"));
        Assert.False(_userManager.IsPasswordStrong("secret12"));
        Assert.False(_userManager.IsPasswordStrong("SECRET12"));
        Assert.False(_userManager.IsPasswordStrong("Secretxx"));
    }

    [Fact]
    public void RolesAndLogonPolicyAreStoredOnTheServer()
    {
        UserManager.UserRole[] roles = _userManager.GetUserRoles();
        roles[1].Rights = UserRights.DeleteData;
        _userManager.PutUserRoles(roles);
        Assert.Equal(UserRights.DeleteData, _userManager.GetUserRoles()[1].Rights);
        Assert.NotEqual(UserRights.DeleteData, _userManager.GetDefaultUserRoles()[1].Rights);

        CoreUtil.LoginSystemInf policy = _userManager.GetLoginSystemInf();
        policy.LoginSystemEnabled = true;
        policy.PasswordExpiresAfter = 30;
        _userManager.SetLoginSystemInf(policy);
        Assert.True(_userManager.GetLoginSystemInf().LoginSystemEnabled);
        Assert.Equal(30, _userManager.GetLoginSystemInf().PasswordExpiresAfter);
    }
}
