/*
 * Tests the events ManagedHostFinder raises when its native-facing methods are called, checking
 * which events fire and with what sender and flags. DiscoveryStarted, DiscoveryCancelled and
 * DiscoveryCompleted are called directly. Host records come from the example's Program.Discover,
 * which builds real native string layouts and frees them afterwards. A nested subclass fires every
 * event through the raise_ methods, and the last test disposes a finder together with a copy made
 * by constructor and one made by op_Assign.
 */
using System;
using System.Collections.Generic;
using HostDiscoveryUtilityCLIWrapper.Example;
using Xunit;
namespace HostDiscoveryUtilityCLIWrapper.Tests
{
        /// <summary>
        /// Drives ManagedHostFinder as a caller subscribes to it, with the native side's calls made
        /// the way the native finder makes them (the example's record builder plays that finder).
        /// </summary>
        public class ManagedHostFinderTests
        {
           [Fact]
           public void DiscoveryStartedRaisesNotStartedAndReturnsFalse()
           {
              ManagedHostFinder finder = new ManagedHostFinder();
              // This call comes before any handler is attached, so it checks that DiscoveryStarted
              // returns false without throwing on an empty event.
              Assert.False(finder.DiscoveryStarted());

              List<object> senders = new List<object>();
              finder.OnStartDiscoveryEvent += (sender, e) =>
              {
                 Assert.False(e.IsStarted);
                 senders.Add(sender);
              };
              // The senders list proves the single handler ran exactly once and was handed the
              // finder itself as sender.
              Assert.False(finder.DiscoveryStarted());
              Assert.Equal(new object[] { finder }, senders);
           }

           [Fact]
           public void DiscoveryCancelledAndCompletedRaiseTheirFlags()
           {
              ManagedHostFinder finder = new ManagedHostFinder();
              StopDiscoveryEventArgs stopped = null;
              DiscoveryCompletedEventArgs completed = null;
              finder.OnStopDiscoveryEvent += (sender, e) => stopped = e;
              finder.OnDiscoveryCompletedEvent += (sender, e) => completed = e;

              // Cancelling raises only the stop event; completed staying null shows the completion
              // event is not raised along with it.
              finder.DiscoveryCancelled();
              Assert.True(stopped.IsCancelled);
              Assert.Null(completed);

              finder.DiscoveryCompleted();
              Assert.True(completed.IsCompleted);
           }

           [Fact]
           public void HostDiscoveredReadsInlineAndPointedToStrings()
           {
              ManagedHostFinder finder = new ManagedHostFinder();
              List<HostDiscoveredEventArgs> hosts = new List<HostDiscoveredEventArgs>();
              finder.OnHostDiscoveredEvent += (sender, e) => hosts.Add(e);

              Program.Discover(finder, "192.0.2.200", "", "SP-20");
              // This record mixes the layouts the other way: "::1" is inline while both longer
              // names are pointed to, so each field is read in both forms across the two calls.
              Program.Discover(finder, "::1", "Reception wall display", "Player model 4K");

              Assert.Equal(2, hosts.Count);
              Assert.Equal(("192.0.2.200", "", "SP-20"), (hosts[0].HostIP, hosts[0].FriendlyName, hosts[0].ModelName));
              Assert.Equal(("::1", "Reception wall display", "Player model 4K"),
                 (hosts[1].HostIP, hosts[1].FriendlyName, hosts[1].ModelName));
           }

           [Fact]
           public void RemovedHandlersAreNoLongerCalled()
           {
              ManagedHostFinder finder = new ManagedHostFinder();
              int removedCalls = 0, keptCalls = 0;
              // The handlers are held in variables so that -= is given the same delegates that +=
              // added; removal has to match a delegate that was added.
              StartDiscoveryEvent onStart = (sender, e) => removedCalls++;
              StopDiscoveryEvent onStop = (sender, e) => removedCalls++;
              HostDiscoveredEvent onHost = (sender, e) => removedCalls++;
              DiscoveryCompletedEvent onCompleted = (sender, e) => removedCalls++;
              finder.OnStartDiscoveryEvent += onStart;
              finder.OnStopDiscoveryEvent += onStop;
              finder.OnHostDiscoveredEvent += onHost;
              finder.OnDiscoveryCompletedEvent += onCompleted;
              // A second handler on the completed event is never removed, so keptCalls equal to 1
              // shows that removing one handler leaves the others on that event working.
              finder.OnDiscoveryCompletedEvent += (sender, e) => keptCalls++;
              finder.OnStartDiscoveryEvent -= onStart;
              finder.OnStopDiscoveryEvent -= onStop;
              finder.OnHostDiscoveredEvent -= onHost;
              finder.OnDiscoveryCompletedEvent -= onCompleted;

              finder.DiscoveryStarted();
              finder.DiscoveryCancelled();
              Program.Discover(finder, "127.0.0.1", "Lobby", "SP-20");
              finder.DiscoveryCompleted();

              Assert.Equal(0, removedCalls);
              Assert.Equal(1, keptCalls);
           }

           [Fact]
           public void DerivedClassRaisesEventsWithItsOwnSenderAndArgs()
           {
              RaisingFinder finder = new RaisingFinder();
              object sender = new object();
              StartDiscoveryEventArgs start = new StartDiscoveryEventArgs(true);
              StopDiscoveryEventArgs stop = new StopDiscoveryEventArgs(false);
              HostDiscoveredEventArgs host = new HostDiscoveredEventArgs("198.51.100.7", "Hall", "SP-20");
              DiscoveryCompletedEventArgs completed = new DiscoveryCompletedEventArgs(false);
              // This first raise happens before anything subscribes, so it checks that every
              // raise_ method copes with having no handlers.
              finder.RaiseAll(sender, start, stop, host, completed);

              List<object[]> calls = new List<object[]>();
              finder.OnStartDiscoveryEvent += (s, e) => calls.Add(new object[] { s, e });
              finder.OnStopDiscoveryEvent += (s, e) => calls.Add(new object[] { s, e });
              finder.OnHostDiscoveredEvent += (s, e) => calls.Add(new object[] { s, e });
              finder.OnDiscoveryCompletedEvent += (s, e) => calls.Add(new object[] { s, e });
              // After subscribing, each handler records what it receives, and the assert expects
              // the exact sender and args passed in, in the order start, stop, host, completed.
              finder.RaiseAll(sender, start, stop, host, completed);

              Assert.Equal(new[] { new object[] { sender, start }, new object[] { sender, stop },
                 new object[] { sender, host }, new object[] { sender, completed } }, calls);
           }

           [Fact]
           public void DisposingAFinderAndItsCopiesCompletes()
           {
              ManagedHostFinder finder = new ManagedHostFinder();
              // Uninitialize only nulls the native pointers and frees nothing, so copies that
              // share them can each be disposed. The test has no assert; it passes when none of
              // the four Dispose calls, including the second on finder, throws.
              ManagedHostFinder copy = new ManagedHostFinder(finder);
              ManagedHostFinder assigned = new ManagedHostFinder();
              assigned.op_Assign(finder);

              finder.Dispose();
              copy.Dispose();
              assigned.Dispose();
              finder.Dispose();
           }

           /// <summary>
           /// The subclass gathers the four raise_ methods into one public call, so a test can fire
           /// every event with its own sender and args.
           /// </summary>
           private class RaisingFinder : ManagedHostFinder
           {
              public void RaiseAll(object sender, StartDiscoveryEventArgs start, StopDiscoveryEventArgs stop,
                 HostDiscoveredEventArgs host, DiscoveryCompletedEventArgs completed)
              {
                 raise_OnStartDiscoveryEvent(sender, start);
                 raise_OnStopDiscoveryEvent(sender, stop);
                 raise_OnHostDiscoveredEvent(sender, host);
                 raise_OnDiscoveryCompletedEvent(sender, completed);
              }
           }
        }
}
