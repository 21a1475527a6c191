using System;
using LiteDB;

namespace Renvato.Model.Pro
{
    public class ScheduledTests
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public int CpuClock { get; set; }

        public int CpuCores { get; set; }

        public string CpuName { get; set; }

        public long FloatResult { get; set; }

        public long ComputeResult { get; set; }

        public string GpuName { get; set; }

        public long HashResult { get; set; }

        public long Hash2Result { get; set; }

        public long IntResult { get; set; }

        public long RamResult { get; set; }

        public int RamSize { get; set; }

        public long WriteResult { get; set; }

        public long ReadResult { get; set; }

        [BsonIgnore]
        public int CpuScore
        {
            get { return ValueLookup.CpuScore((ulong)IntResult, (ulong)FloatResult, (ulong)HashResult); }
        }

        [BsonIgnore]
        public int RamScore
        {
            get { return ValueLookup.RamScore((ulong)RamResult, RamSize); }
        }
    }
}
