using System;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// Snowflake ids for the rows the program writes: milliseconds since 2015-01-01 UTC shifted
    /// left 22, a 10-bit worker id at bit 12 and a 12-bit
    /// sequence, as decimal text. The ids of one worker part rise strictly.
    /// </summary>
    public class IdWorkerUU
    {
        private const long Twepoch = 1420070400000L;
        private const int WorkerIdBits = 10;
        private const int SequenceBits = 12;
        private const long SequenceMask = -1L ^ (-1L << SequenceBits);
        private const long WorkerMask = -1L ^ (-1L << WorkerIdBits);

        private static IdWorkerUU current = new IdWorkerUU();
        private readonly long workerId = 0L;
        private long sequence;
        private long lastTimestamp = -1L;

        public static IdWorkerUU Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// The next id. The worker part is 0, or for isShop the shop number (modulo 1024), so the
        /// ids of different shops differ in that part as well.
        /// </summary>
        public string nextId(bool isShop = false, long shopId = 0L)
        {
            long worker = isShop ? shopId & WorkerMask : workerId;
            lock (this)
            {
                long timestamp = TimeGen();
                if (timestamp < lastTimestamp)
                {
                    // the clock went back: keep counting on the last millisecond so no id repeats
                    timestamp = lastTimestamp;
                }
                if (timestamp == lastTimestamp)
                {
                    sequence = (sequence + 1L) & SequenceMask;
                    if (sequence == 0L)
                    {
                        while ((timestamp = TimeGen()) <= lastTimestamp)
                        {
                            System.Threading.Thread.Sleep(0);
                        }
                    }
                }
                else
                {
                    sequence = 0L;
                }
                lastTimestamp = timestamp;
                return (((timestamp - Twepoch) << (WorkerIdBits + SequenceBits)) | (worker << SequenceBits) | sequence).ToString();
            }
        }

        private static long TimeGen()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
