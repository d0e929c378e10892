namespace Sites;

public static class Sina
{
    public static Response Handle(Request request) => Response.NotFound();
}
