namespace Sites;

public static class Thieme
{
    public static Response Handle(Request request) => Response.NotFound();
}
