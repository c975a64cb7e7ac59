/*
 * Times startup: each Step logs total milliseconds since construction plus milliseconds since the
 * previous step, and disposing logs the total.
 */
using System;
using System.Diagnostics;
using NotEnoughLogs;

namespace GeckoEngine.Helpers;

public class StartupProfiler : IDisposable
{
	private readonly Logger _logger;
	private readonly Stopwatch _stopwatch = new();
	private readonly Stopwatch _delta = new();

	public StartupProfiler(Logger logger)
	{
		_logger = logger;
		_stopwatch.Start();
		_delta.Start();
	}

	public void Step(string step)
	{
		_logger.LogInfo(
			GeckoCategory.Startup,
			"@{0}ms (+{1}ms): {2}",
			_stopwatch.ElapsedMilliseconds, _delta.ElapsedMilliseconds, step
		);
		// Restarting here makes the next step's delta start at this call rather than at
		// construction.
		_delta.Restart();
	}
    
	public void Dispose()
	{
		_stopwatch.Stop();
		_delta.Stop();
		_logger.LogInfo(
			GeckoCategory.Startup,
			"Startup completed in {0}ms.",
			_stopwatch.ElapsedMilliseconds
		);
	}
}
