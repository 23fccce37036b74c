/*
 * Checks that Task runs its OnStartWork handlers in the background while IsRunning is true. A
 * handler runs only in the run it was attached for, and StopTask ends work that never returns on
 * its own.
 */
using System.Threading;
using BootManagerGUI;
using Xunit;

public class TaskTests
{
    private static void WaitForEnd(Task task)
    {
        // Waits up to about 5 seconds for the background work to end.
        for (int i = 0; i < 500 && task.IsRunning(); i++)
        {
            Thread.Sleep(10);
        }
        Assert.False(task.IsRunning());
    }

    [Fact]
    public void EachRunRunsOnlyTheWorkAttachedForIt()
    {
        Task task = new Task();
        int first = 0, second = 0;
        ManualResetEvent release = new ManualResetEvent(false);

        // The handler blocks on the event, so IsRunning can be seen true before the work is
        // released.
        task.OnStartWork += delegate { first++; return release.WaitOne(); };
        task.StartTask();
        Assert.True(task.IsRunning());
        release.Set();
        WaitForEnd(task);

        task.OnStartWork += delegate { second++; return true; };
        task.StartTask();
        WaitForEnd(task);
        // first stays 1 after the second run, so handlers from an earlier run are not called
        // again.
        Assert.Equal(1, first);
        Assert.Equal(1, second);
    }

    [Fact]
    public void StopTaskEndsRunningWork()
    {
        Task task = new Task();
        bool finished = false;
        // Sleeps forever, so only StopTask can end it; finished staying false shows the code after
        // the sleep never ran.
        task.OnStartWork += delegate { Thread.Sleep(Timeout.Infinite); finished = true; return true; };
        task.StartTask();
        Assert.True(task.IsRunning());
        task.StopTask();
        WaitForEnd(task);
        Assert.False(finished);
    }
}
