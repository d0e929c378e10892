namespace Sites;

public static class Weipu
{
    public static Response Handle(Request request) => Response.NotFound();
}
