namespace Sites;

public static class Opac
{
    public static Response Handle(Request request) => Response.NotFound();
}
