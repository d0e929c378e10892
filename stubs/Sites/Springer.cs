namespace Sites;

public static class Springer
{
    public static Response Handle(Request request) => Response.NotFound();
}
