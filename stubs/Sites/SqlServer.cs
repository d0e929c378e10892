namespace Sites;

public static class SqlServer
{
    public static Task Run(int port) => Task.Delay(Timeout.Infinite);
}
