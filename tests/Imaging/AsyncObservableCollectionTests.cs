/*
 * Checks how AsyncObservableCollection raises CollectionChanged in relation to the
 * SynchronizationContext that was current when the collection was built. A change on the building
 * thread is raised at once. A change from another thread is posted to that context. A collection
 * built with no context raises its changes on whatever thread makes them. QueueContext holds the
 * posts so the test decides when they run.
 */
using System.Collections.Generic;
using System.Threading;
using Apps.BaseData;
using Xunit;

namespace Tests.Imaging
{
    public class AsyncObservableCollectionTests
    {
        /// <summary>
        /// Keeps posted callbacks until the test runs them, as a UI thread's message loop would.
        /// </summary>
        private class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// Public so the test can count and drain the posts; Post locks it because posts arrive
            /// from the other thread.
            /// </summary>
            public readonly Queue<KeyValuePair<SendOrPostCallback, object>> Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            /// <summary>
            /// Only Post is overridden, so Send keeps the base behaviour of running at once.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (Posted)
                {
                    Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                }
            }
        }

        [Fact]
        public void ChangesFromAnotherThreadArriveThroughTheBuildingThreadsContext()
        {
            // The thread's context is saved and restored in finally, so later tests on this thread
            // do not inherit the queueing context.
            var old = SynchronizationContext.Current;
            var context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var collection = new AsyncObservableCollection<string>();
                var seen = new List<string>();
                // Records each new item together with whether the handler ran under the test's
                // context, as in "there@True".
                collection.CollectionChanged += (s, e) => seen.Add((string)e.NewItems[0] + "@" + (SynchronizationContext.Current == context));

                // Added on the building thread, so the handler runs at once, before any post is
                // drained.
                collection.Add("here");
                var other = new Thread(() => collection.Add("there"));
                other.Start();
                // Join makes sure the other thread's Add has finished before the asserts.
                other.Join();

                // The other thread's change has not been raised yet: it waits in the queue.
                Assert.Equal(new[] { "here@True" }, seen);
                // The item itself is already stored; only the notifications wait for the context.
                Assert.Equal(new[] { "here", "there" }, collection);
                Assert.Equal(3, context.Posted.Count); // the change and the Count and indexer notices
                // Draining on the test thread, where Current is the queueing context, makes the
                // handler see True for the posted change.
                while (context.Posted.Count > 0)
                {
                    var post = context.Posted.Dequeue();
                    post.Key(post.Value);
                }
                Assert.Equal(new[] { "here@True", "there@True" }, seen);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        [Fact]
        public void ACollectionBuiltWithoutAContextRaisesItsChangesOnTheChangingThread()
        {
            var old = SynchronizationContext.Current;
            var seen = new List<string>();
            try
            {
                // The context is cleared before construction so the collection captures none.
                SynchronizationContext.SetSynchronizationContext(null);
                var collection = new AsyncObservableCollection<string>();
                collection.CollectionChanged += (s, e) => seen.Add((string)e.NewItems[0]);
                // A context set after construction is not used by the collection: Add raises
                // directly and nothing is queued.
                SynchronizationContext.SetSynchronizationContext(new QueueContext());
                collection.Add("here");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
            // Checked after the finally block; the handler has already run synchronously inside
            // Add.
            Assert.Equal(new[] { "here" }, seen);
        }
    }
}
