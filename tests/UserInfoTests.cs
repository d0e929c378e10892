/*
 * Tests userinfo logins on userInfoService.asmx: one reader's profile fields, twelve concurrent
 * logins from two readers, and a wrong password.
 */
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

    [Fact]
    public void ReadersLoggingInTogetherEachGetTheirOwnProfile()
    {
        // Even indexes log in as 张三 and odd ones as 李老师, so six of each run at once. The names are
        // compared with the expected ones position by position.
        var logins = Enumerable.Range(0, 12).Select(i => i % 2 == 0 ? ("2012010101", "pw2012", "张三") : ("T1998003", "teach88", "李老师")).ToArray();
        var names = logins.AsParallel().WithDegreeOfParallelism(12)
            .Select(l => Service.Call("userInfoService.asmx", "userinfo", "userCode", l.Item1, "passWord", l.Item2).Get("userName")).ToArray();
        Assert.Equal(logins.Select(l => l.Item3), names);
    }

    [Fact]
    public void WrongPasswordGivesNoProfile()
    {
        var user = Service.Call("userInfoService.asmx", "userinfo", "userCode", "T1998003", "passWord", "pw2012");
        Assert.Equal(("T1998003", "pw2012"), (user.Get("userCode"), user.Get("passWord")));
        Assert.Null(user.Get("userName"));
        // The answer only echoes the two posted fields, userCode and passWord, with no profile
        // element.
        Assert.Equal(2, user.Elements().Count());
    }
}
