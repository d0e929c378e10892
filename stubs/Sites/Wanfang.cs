namespace Sites;

public static class Wanfang
{
    public static Response Handle(Request request) => Response.NotFound();
}
