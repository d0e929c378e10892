namespace Tests;

public class UserInfoTests
{
    [Fact]
    public void UserinfoGivesTheReadersProfile()
    {
        var user = Service.Call("userInfoService.asmx", "userinfo", "userCode", "T1998003", "passWord", "teach88");
        Assert.Equal(("李老师", "T1998003", "B0000456"), (user.Get("userName"), user.Get("userCode"), user.Get("barCode")));
        Assert.Equal(("教师", "药学系", "li@example.edu"), (user.Get("userType"), user.Get("department"), user.Get("email")));
        Assert.Equal(("教授", "女", "0.00"), (user.Get("career"), user.Get("sex"), user.Get("poundage")));
    }

    [Theory]
    [InlineData("T1998003", "pw2012")]
    [InlineData("9999", "teach88")]
    public void WrongPasswordGivesNoProfile(string userCode, string passWord)
    {
        var user = Service.Call("userInfoService.asmx", "userinfo", "userCode", userCode, "passWord", passWord);
        Assert.Equal((userCode, passWord), (user.Get("userCode"), user.Get("passWord")));
        Assert.Null(user.Get("userName"));
        Assert.Equal(2, user.Elements().Count());
    }
}
