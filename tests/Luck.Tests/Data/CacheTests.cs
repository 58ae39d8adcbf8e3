/*
 * Stores an Entry in LuckCache.CacheInstance under a fresh GUID key with an expiry argument of 60.
 * It reads the entry back field by field, including the decimal list, then removes it and expects
 * Get to return null.
 */
using System;
using System.Collections.Generic;
using Luck.Garvetra.Core;
using Xunit;

namespace Luck.Tests.Data
{
    /// <summary>LuckCache against the local Redis (RedisConfig of the tests' App.config).</summary>
    public class CacheTests
    {
        /// <summary>
        /// A number, a non-ASCII string and a decimal list, so the round trip covers each kind of
        /// value.
        /// </summary>
        private class Entry
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public List<decimal> Prices { get; set; }
        }

        [Fact]
        public void AnObjectPutInTheCacheComesBackUntilItIsRemoved()
        {
            string key = "CacheTests:" + Guid.NewGuid().ToString("N");
            var cache = LuckCache.CacheInstance;
            cache.Add(key, new Entry { ID = 7, Name = "会员", Prices = new List<decimal> { 1.5m, 2m } }, 60);

            var back = cache.Get<Entry>(key);
            Assert.Equal(7, back.ID);
            Assert.Equal("会员", back.Name);
            Assert.Equal(new List<decimal> { 1.5m, 2m }, back.Prices);

            cache.Remove(key);
            Assert.Null(cache.Get<Entry>(key));
        }
    }
}
