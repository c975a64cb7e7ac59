/*
 * Times and logs startup. Step logs the total elapsed time and the time since the previous step,
 * tasks start as soon as they are added, WaitForTasks blocks until all have finished, and Dispose
 * logs the total.
 */
using NotEnoughLogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GeckoEngine.Helpers;

public class StartupManager : IDisposable
{
    private readonly Logger _logger;
    private readonly Stopwatch _stopwatch = new();
    private readonly Stopwatch _delta = new();
    
    private readonly List<Task> _tasks = [];

    public StartupManager(Logger logger)
    {
        _logger = logger;
        _stopwatch.Start();
        _delta.Start();
    }

    public void AddTask(Task task)
    {
        // The task must not already be started, or Start throws.
        task.Start();
        _tasks.Add(task);
    }

    public void AddTask(Action action)
    {
        // Exceptions from the action are logged as critical inside the task, so the task completes
        // normally and WaitForTasks does not rethrow them.
        Task task = new(() =>
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                _logger.LogCritical(GeckoCategory.Startup, $"Unhandled exception during startup task: {exception}");
            }
        });
        AddTask(task);
    }

    public void WaitForTasks()
    {
        Step("Waiting for startup tasks to finish...");
        
        Task.WhenAll(_tasks).Wait();
        _tasks.Clear();
    }

    public void Step(string step)
    {
        _logger.LogInfo(GeckoCategory.Startup, "@{0}ms (+{1}ms): {2}", _stopwatch.ElapsedMilliseconds, _delta.ElapsedMilliseconds, step);
        _delta.Restart();
    }

    public void Dispose()
    {
        _stopwatch.Stop();
        _delta.Stop();
        _logger.LogInfo(GeckoCategory.Startup, "Startup completed in {0}ms.", _stopwatch.ElapsedMilliseconds);
    }
}
