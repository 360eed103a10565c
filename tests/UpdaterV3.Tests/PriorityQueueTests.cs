/*
 * Checks the custom PriorityQueue, whose constructor takes a function giving each item's priority;
 * here every item is its own priority.
 */
using System;
using System.Linq;
using Xunit;

public class PriorityQueueTests
{
    [Fact]
    public void DequeueAll_GivesSmallestPriorityFirst_EqualOnesIncluded()
    {
        var queue = new PriorityQueue<int, int>(item => item);
        foreach (int item in new[] { 5, 1, 9, 3, 1, 7, 3, 0, 8 })
        {
            queue.Enqueue(item);
        }

        // Both 1s and both 3s come out, so equal priorities are kept rather than merged.
        Assert.Equal(new[] { 0, 1, 1, 3, 3, 5, 7, 8, 9 }, queue.DequeueAll().ToArray());
    }

    [Fact]
    public void Dequeue_OnAnEmptyQueueThrows()
    {
        var queue = new PriorityQueue<int, int>(item => item);

        Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
    }
}
