namespace Sites;

public static class Notices
{
    public static Response Handle(Request request) => Response.NotFound();
}
