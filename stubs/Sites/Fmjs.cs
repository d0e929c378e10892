namespace Sites;

public static class Fmjs
{
    public static Response Handle(Request request) => Response.NotFound();
}
