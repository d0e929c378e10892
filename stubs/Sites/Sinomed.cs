namespace Sites;

public static class Sinomed
{
    public static Response Handle(Request request) => Response.NotFound();
}
