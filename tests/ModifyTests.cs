/*
 * Checks that webServiceModify.asmx's searchBookList answers exactly the text 9a8c.
 */
namespace Tests;

public class ModifyTests
{
    [Fact]
    public void SearchBookListAnswersAsWritten()
    {
        Assert.Equal("9a8c", Service.Call("webServiceModify.asmx", "searchBookList").Value);
    }
}
