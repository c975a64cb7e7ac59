/*
 * Runs actions on one owner thread. Work from other threads is queued, and delayed or repeating
 * work waits in a list kept sorted by due time on a stopwatch. Each Update moves due timed entries
 * into the queue and then runs everything queued on the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace GeckoEngine.Helpers;

public class ScheduledDelegate(Action task, long waitTime, int repeatInterval = 0) : IComparable<ScheduledDelegate>
{
    public readonly Action Task = task;
    public long WaitTime = waitTime;
    public bool Cancelled { get; private set; }

    public readonly int RepeatInterval = repeatInterval;
    
    public int CompareTo(ScheduledDelegate other)
    {
        // Never reporting equality makes BinarySearch place a new entry after others due at the
        // same time, so equal-time entries run in the order they were added.
        return WaitTime == other.WaitTime ? -1 : WaitTime.CompareTo(other.WaitTime);
    }

    public void Cancel()
    {
        Cancelled = true;
    }
}


public sealed class Scheduler
{
    private readonly int _mainThreadId;
    private readonly ConcurrentQueue<Action> _schedulerQueue = [];
    private readonly List<ScheduledDelegate> _timedTasks = [];
    private readonly Stopwatch _stopwatch = new();
    
    public Scheduler()
    {
        _mainThreadId = Environment.CurrentManagedThreadId;
        _stopwatch.Start();
    }
    
    private bool IsMainThread => Environment.CurrentManagedThreadId == _mainThreadId;
    
    private void UpdateTimedTasks()
    {
        long time = _stopwatch.ElapsedMilliseconds;

        while (_timedTasks.Count != 0 && _timedTasks.First().WaitTime <= time)
        {
            ScheduledDelegate task = _timedTasks.First();
            _timedTasks.RemoveAt(0);
            if (task.Cancelled) continue;

            _schedulerQueue.Enqueue(task.Task);
            
            // The next due time normally steps on from the previous one. A 100 ms repeat checked
            // at 350 ms therefore fires at 100, 200 and 300 in this one loop. With 1000 or more
            // entries pending, it is instead set from now, giving about 450.
            if (task.RepeatInterval <= 0) continue;
            
            // protect from firing too much stuff
            if (_timedTasks.Count < 1000)
                task.WaitTime += task.RepeatInterval;
            else
                task.WaitTime = _stopwatch.ElapsedMilliseconds + task.RepeatInterval;
            _timedTasks.AddInPlace(task);
        }
    }
    
    public bool Update()
    {
        UpdateTimedTasks();
        if (_schedulerQueue.IsEmpty) return false;
        
        // Actions queued by running actions are also run before this returns, because the loop
        // drains until the queue is empty. A thrown exception is logged and the remaining actions
        // still run.
        while (_schedulerQueue.TryDequeue(out Action action))
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Exception in scheduled delegate: {exception}");
            }
        }

        return true;
    }

    public bool Add(Action task, bool forceScheduled = false)
    {
        // On the thread that built the scheduler, the action runs at once and true is returned.
        // Otherwise it waits for the next Update.
        if (!forceScheduled && IsMainThread)
        {
            task();
            return true;
        }

        _schedulerQueue.Enqueue(task);
        return false;
    }

    public ScheduledDelegate Add(Action task, int timeUntilRun, bool repeat = false)
    {
        // The due time is absolute on the stopwatch. A repeating entry reuses the delay as its
        // interval, so a delay of 0 never repeats.
        ScheduledDelegate del = new(task, _stopwatch.ElapsedMilliseconds + timeUntilRun, repeat ? timeUntilRun : 0);
        _timedTasks.AddInPlace(del);
        return del;
    }
}
