/*
 * Redirects the console to capture what a StartupManager's logger writes, then checks that a step,
 * a throwing task and completion are logged, and that a task added after the failing one still
 * runs.
 */
using GeckoEngine.Helpers;
using NotEnoughLogs;
using Xunit;

namespace GeckoEngine.Tests;

public class StartupManagerTests
{
    [Fact]
    public void StepsAndCompletionAreLoggedAndAFailingTaskIsCritical()
    {
        StringWriter output = new();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        bool ran = false;
        try
        {
            using StartupManager startup = new(new Logger());
            startup.Step("Loading skins");
            startup.AddTask(() => throw new InvalidOperationException("no skins"));
            startup.AddTask(() => ran = true);
            startup.WaitForTasks();
        }
        finally
        {
            // Restored in finally so that an exception from startup doesn't leave the console
            // redirected for later tests.
            Console.SetOut(console);
        }

        string log = output.ToString();
        Assert.True(ran);
        Assert.Contains("[Info] [Startup] @", log);
        Assert.Contains("Loading skins", log);
        Assert.Contains("[Critical] [Startup] Unhandled exception during startup task: System.InvalidOperationException: no skins", log);
        Assert.Contains("Startup completed in", log);
    }
}
