namespace Sites;

public static class Cnki
{
    public static Response Handle(Request request) => Response.NotFound();
}
