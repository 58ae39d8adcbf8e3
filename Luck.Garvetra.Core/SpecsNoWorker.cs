/*
 * Generates 64-bit, time-ordered numeric ids as strings from a millisecond timestamp, a 4-bit
 * worker id and a 10-bit counter per millisecond. All state is static and one lock serializes
 * every nextId call, so ids stay unique within a process as long as the clock does not step back.
 */
namespace Luck.Garvetra.Core
{
    using Luck.Garvetra.Core;
    using System;
    public class SpecsNoWorker
    {
        private static long twepoch = 687888001030L;
        private static long sequence = 0L;
        private static int workerIdBits = 4;
        /// <summary>
        /// With 4 worker bits maxWorkerId is 15. With 10 sequence bits sequenceMask is 1023, and
        /// the timestamp sits 14 bits up.
        /// </summary>
        public static long maxWorkerId = -1L ^ (-1L << workerIdBits);
        private static int sequenceBits = 10;
        private static int workerIdShift = sequenceBits;
        private static int timestampLeftShift = (sequenceBits + workerIdBits);
        public static long sequenceMask = -1L ^ (-1L << sequenceBits);
        private static long workerId;
        private static long lastTimestamp = -1L;
        private static SpecsNoWorker dal = null;
        private static readonly object syncRoot = new object();
        private SpecsNoWorker()
        {
            // The singleton takes its worker id from the SpecsNo setting with no range check. An
            // empty setting keeps 0, and non-numeric text makes Convert.ToInt64 throw.
            string specsNo = Configs.AppSettingsValue("SpecsNo", "");
            if (!string.IsNullOrEmpty(specsNo))
            {
                workerId = Convert.ToInt64(specsNo);
            }
        }

        public static SpecsNoWorker Current
        {
            get
            {
                lock (syncRoot)
                {
                    if (dal == null)
                    {
                        dal = new SpecsNoWorker();
                    }
                    return dal;
                }
            }
        }

        /// <summary>
        /// This constructor checks the range but writes the shared static workerId, so it also
        /// changes the ids produced through Current.
        /// </summary>
        public SpecsNoWorker(long workerId)
        {
            if ((workerId > maxWorkerId) || (workerId < 0L))
            {
                throw new Exception(string.Format("worker Id can't be greater than {0} or less than 0 ", workerId));
            }
            SpecsNoWorker.workerId = workerId;
        }

        public string nextId()
        {
            lock (syncRoot)
            {
                long timestamp = this.timeGen();
                if (lastTimestamp == timestamp)
                {
                    // Within one millisecond the counter wraps back to 0 after 1024 ids, and the
                    // code then spins until the clock passes lastTimestamp.
                    sequence = (sequence + 1L) & sequenceMask;
                    if (sequence == 0L)
                    {
                        timestamp = this.tillNextMillis(lastTimestamp);
                    }
                }
                else
                {
                    sequence = 0L;
                }
                if (timestamp < lastTimestamp)
                {
                    throw new Exception(string.Format("Clock moved backwards.  Refusing to generate id for {0} milliseconds", lastTimestamp - timestamp));
                }
                lastTimestamp = timestamp;
                // For example, 5 ms past twepoch with worker 3 and sequence 2 gives
                // (5<<14)|(3<<10)|2 = 81920+3072+2 = 84994.
                long nextId = (((timestamp - twepoch) << timestampLeftShift) | (workerId << workerIdShift)) | sequence;
                return nextId.ToString();
            }
        }

        private long tillNextMillis(long lastTimestamp)
        {
            long timestamp;
            for (timestamp = this.timeGen(); timestamp <= lastTimestamp; timestamp = this.timeGen())
            {
            }
            return timestamp;
        }

        private long timeGen()
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(DateTime.UtcNow - startTime).TotalMilliseconds;
        }
    }
}
