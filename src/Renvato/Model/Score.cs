/*
 * Holds the raw per-test results copied from a BenchmarkRunner, plus CPU clock, core count and RAM
 * size from SystemInfo. Every *Score property is recomputed through ValueLookup on each read
 * rather than stored.
 */
using Newtonsoft.Json;

namespace Renvato.Model
{
    /// <summary>
    ///     All scoring information for Renvato tests.
    /// </summary>
    public class Score 
    {

        public Score()
        {

        }

        /// <summary>
        /// Write, read and compute results come from runner properties, and the other results come
        /// through its getter methods.
        /// </summary>
        public Score(BenchmarkRunner testsRunner)
        {
            FloatResult = testsRunner.GetFloatScore();
            IntResult = testsRunner.GetIntegerScore();
            HashResult = testsRunner.GetHashScore();
            Hash2Result = testsRunner.GetHash2Score();
            RamResult = testsRunner.GetMemoryScore();
            WriteResult = testsRunner.WriteResult;
            ReadResult = testsRunner.ReadResult;
            GraphicsResult = testsRunner.GetGraphicsScore();
            ComputeResult = testsRunner.ComputeResult;
            RamSize = SystemInfo.RamSize;
            CpuClock = SystemInfo.GetCpuClockMhz();
            CpuCores = SystemInfo.GetProcessorCount();
        }

        public int CpuClock { get; set; }

        public int CpuCores { get; set; }

        public int CpuScore => ValueLookup.CpuScore(IntResult, FloatResult, HashResult);

        public ulong FloatResult { get; set; }

        
        public int GpuScore => ValueLookup.GpuScore(GraphicsResult, ComputeResult);
        
        public ulong GraphicsResult { get; set; }

        public ulong ComputeResult { get; set; }

        public ulong HashResult { get; set; }

        public ulong Hash2Result { get; set; }

        public int DiskScore => ValueLookup.DiskScore(WriteResult, ReadResult);

        public ulong IntResult { get; set; }

        public ulong RamResult { get; set; }

        public int RamScore => ValueLookup.RamScore(RamResult, RamSize);

        /// <summary>
        /// Built from the four sub-scores, so any change to a raw result or to RamSize shows up in
        /// the total on the next read.
        /// </summary>
        public int TotalScore => ValueLookup.TotalScore(CpuScore, GpuScore, RamScore, DiskScore);

        public ulong WriteResult { get; set; }

        public ulong ReadResult { get; set; }

        /// <summary>
        /// Excluded from JSON, so a Score deserialized from JSON keeps 0 here, and RamScore is
        /// computed with that value.
        /// </summary>
        [JsonIgnore]
        public int RamSize { get; set; }
    }
}
