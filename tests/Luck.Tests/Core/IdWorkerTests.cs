/*
 * Draws 20000 pairs of ids from the shared IdWorker. It checks that plain ids parse to ever larger
 * numbers and that no id of either kind, plain or from nextId(true, 3), repeats.
 */
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Xunit;

namespace Luck.Tests.Core
{
    public class IdWorkerTests
    {
        [Fact]
        public void IdsRiseAndNeverRepeat()
        {
            var seen = new HashSet<string>();
            long last = 0;
            for (int i = 0; i < 20000; i++)
            {
                string id = IdWorker.Current.nextId();
                Assert.True(id.ToLong() > last);
                last = id.ToLong();
                Assert.True(seen.Add(id));
                Assert.True(seen.Add(IdWorker.Current.nextId(true, 3)));
            }
        }
    }
}
