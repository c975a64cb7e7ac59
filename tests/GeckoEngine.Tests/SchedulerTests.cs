/*
 * Checks Scheduler by recording in a list which actions ran and in what order, covering immediate
 * and queued runs, timed and repeating tasks, cancellation and a throwing task.
 */
using GeckoEngine.Helpers;
using Xunit;

namespace GeckoEngine.Tests;

public class SchedulerTests
{
    [Fact]
    public void TasksRunAtOnceOnTheMainThreadAndQueueWhenForcedOrFromAnotherThread()
    {
        Scheduler scheduler = new();
        List<string> ran = [];

        // On the test thread, Add runs the action at once and returns true; passing true queues
        // the action instead and returns false.
        Assert.True(scheduler.Add(() => ran.Add("now")));
        Assert.False(scheduler.Add(() => ran.Add("forced"), true));
        bool fromOtherThread = true;
        Thread other = new(() => fromOtherThread = scheduler.Add(() => ran.Add("other thread")));
        other.Start();
        other.Join();
        Assert.False(fromOtherThread);
        Assert.Equal(["now"], ran);

        // Update runs queued actions in the order they were added and returns true, then returns
        // false once nothing is left.
        Assert.True(scheduler.Update());
        Assert.Equal(["now", "forced", "other thread"], ran);
        Assert.False(scheduler.Update());
    }

    [Fact]
    public void TimedTasksRunInTimeOrderRepeatAndCancelledOnesNever()
    {
        Scheduler scheduler = new();
        List<string> ran = [];
        scheduler.Add(() => ran.Add("late"), 60);
        scheduler.Add(() => ran.Add("early"), 20);
        scheduler.Add(() => ran.Add("cancelled"), 10).Cancel();
        scheduler.Add(() => ran.Add("repeat"), 40, true);

        Assert.False(scheduler.Update());
        Thread.Sleep(100);
        // By 100 ms, one Update runs each due task in time order, and it runs repeat at both 40
        // and 80 ms.
        Assert.True(scheduler.Update());
        Assert.Equal(["early", "repeat", "late", "repeat"], ran);
        Thread.Sleep(50);
        scheduler.Update();
        Assert.Equal("repeat", ran[^1]);
        Assert.DoesNotContain("cancelled", ran);
    }

    [Fact]
    public void OneTasksExceptionDoesNotStopTheRest()
    {
        Scheduler scheduler = new();
        bool ran = false;
        scheduler.Add(() => throw new InvalidOperationException("boom"), true);
        scheduler.Add(() => ran = true, true);

        Assert.True(scheduler.Update());
        Assert.True(ran);
    }
}
