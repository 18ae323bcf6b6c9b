/*
 * Tests, needing no server, for segment sizing, byte formatting, the sorted collection, the lock
 * timeout and file names taken from URLs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using zenlavio.Collection;
using zenlavio.Locks;
using zenlavio.Network;
using zenlavio.Utility;

namespace zenlavio.Tests
{
    public class RulesTests
    {
        [Fact]
        public void SegmentsShrinkToTheMinimumSizeAndCoverTheFile()
        {
            // 30,000 bytes in 4 segments gives 7,500 each, below the 8 KB minimum: 3 are used.
            var segments = new MinSizeSegmentCalculator().GetSegments(4, new RemoteFileInfo { FileSize = 30000 });
            // The ranges are contiguous, each end equal to the next start, and together they run
            // from 0 to FileSize.
            Assert.Equal(new[] { (0L, 10000L), (10000L, 20000L), (20000L, 30000L) }, segments.Select(s => (s.StartPosition, s.EndPosition)));

            // 10 GiB halves to 5,368,709,120 bytes per segment, beyond int's 2,147,483,647, so
            // positions must stay long all the way through.
            long tenGiB = 10L * 1024 * 1024 * 1024;
            segments = new MinSizeSegmentCalculator().GetSegments(2, new RemoteFileInfo { FileSize = tenGiB });
            Assert.Equal(new[] { (0L, tenGiB / 2), (tenGiB / 2, tenGiB) }, segments.Select(s => (s.StartPosition, s.EndPosition)));
        }

        [Fact]
        public void ByteFormatterChangesUnitAtEach1024()
        {
            // A published size is read back in invariant culture, whatever the publisher's culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Under de-DE the result still has a dot, so GetFriendlySize does not follow the
            // current culture.
            Assert.Equal("1.5MB", ByteFormatter.GetFriendlySize(1.5 * 1024 * 1024));
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The unit moves up at exactly 1024: 1023 stays in B, and 1024 becomes 1 KB.
            Assert.Equal((1023d, "B"), ByteFormatter.GetFriendlyFormat(1023));
            Assert.Equal((1d, "KB"), ByteFormatter.GetFriendlyFormat(1024));
            Assert.Equal((1d, "MB"), ByteFormatter.GetFriendlyFormat(1024 * 1024));
            Assert.Equal("1.5GB", ByteFormatter.GetFriendlySize(1.5 * 1024 * 1024 * 1024));

            // ToString puts a space before the unit, writes bytes as lowercase b and groups
            // thousands, so 1023 MB reads 1,023 MB.
            Assert.Equal("1023 b", ByteFormatter.ToString(1023));
            Assert.Equal("1 KB", ByteFormatter.ToString(1024));
            Assert.Equal("1 MB", ByteFormatter.ToString(1024 * 1024));
            Assert.Equal("1,023 MB", ByteFormatter.ToString(1023L * 1024 * 1024));
            Assert.Equal("2 GB", ByteFormatter.ToString(2L * 1024 * 1024 * 1024));
        }

        [Fact]
        public void SortedCollectionKeepsOrderAndSortsVersionsDescending()
        {
            // The initializer adds b, c, a in that order, and the collection holds them sorted.
            var names = new SortedObservableCollection<string> { "b", "c", "a" };
            Assert.Equal(new[] { "a", "b", "c" }, names);
            // Insert ignores index 0 and places d by order.
            names.Insert(0, "d");
            Assert.Equal(new[] { "a", "b", "c", "d" }, names);

            var versions = new SortedObservableCollection<string> { "1.9.1", "2", "1.10" };
            // Versions compare part by part as numbers, so 1.10 comes above 1.9.1, which plain
            // string order would reverse.
            Assert.True(versions.SortDescending());
            Assert.Equal(new[] { "2", "1.10", "1.9.1" }, versions);

            versions.Add("1.0.0.5");
            Assert.False(versions.SortDescending());
            Assert.Equal(new[] { "1.0.0.5", "2", "1.10", "1.9.1" }, versions);
        }

        [Fact]
        public void MyLockTimesOutWhileAnotherThreadHoldsTheObject()
        {
            object target = new object();
            // held makes sure the other thread owns the monitor before MyLock tries, so no race
            // lets MyLock win first; release then frees it.
            using (var held = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                Task holder = Task.Run(() =>
                {
                    lock (target)
                    {
                        held.Set();
                        release.Wait();
                    }
                });
                held.Wait();
                // MyLock contends for the same monitor that lock takes and throws TimeoutException
                // after 50 ms.
                Assert.Throws<TimeoutException>(() => new MyLock(target, TimeSpan.FromMilliseconds(50)));
                release.Set();
                holder.Wait();
            }
            using (new MyLock(target, TimeSpan.FromMilliseconds(50))) { }
        }

        [Fact]
        public void FileNameOfAUrlLeavesOutTheQuery()
        {
            Assert.Equal("main.1.com.x.obb", UrlHelper.GetFileName("http://cdn.test/apps/x/v1/main.1.com.x.obb?sign=ab&t=1"));
            Assert.Equal("my game.apk", UrlHelper.GetFileName("/apps/x/v1/my%20game.apk"));
        }
    }
}
