namespace Sites;

public static class Duxiu
{
    public static Response Handle(Request request) => Response.NotFound();
}
