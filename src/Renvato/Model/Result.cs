/*
 * Captures one benchmark run as a record. The BenchmarkRunner constructor pulls scores through
 * Score, reads the local hardware through System(true), copies the runner's per-test logs into
 * Verifications, and finally hashes the filled-in object into Checksum. The parameterless
 * constructor leaves everything unset for deserializers. JSON() and HTML() render the stored data,
 * and Name builds a label from the total score plus either CustomName or the humanized run date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using App;
using Humanizer;
using LiteDB;
using Newtonsoft.Json;
using Renvato.Common;

namespace Renvato.Model
{
    public class Result
    {
        /// <summary>
        /// Excluded from both JSON and BSON, so the command object is never written out with a
        /// stored result.
        /// </summary>
        [JsonIgnore, BsonIgnore]
        public global::System.Windows.Input.ICommand RenameCommand { get; } = new RenameResultCommand();

        /// <summary>
        /// A public field, so Newtonsoft.Json includes it in JSON() output alongside the
        /// properties.
        /// </summary>
        public string RenvatoApp = StringDecoder.GetString(1563739674);

        public Result()
        {

        }

        public Result(BenchmarkRunner testsRunner)
        {
            Date = DateTime.Now;
            // Casts Application.Current, so this constructor expects to run inside
            // MainApplication; anywhere else the cast throws InvalidCastException.
            RenvatoVersion = ((MainApplication)Application.Current).Version;
            Score = new Score(testsRunner);
            System = new System(true);
            TestGuid = testsRunner.GetRunId();
            Verifications = new Dictionary<string, string>
            {
                {StringDecoder.GetString(1563754012), testsRunner.GetIntegerLog()},
                {StringDecoder.GetString(1563754006), testsRunner.GetFloatLog()},
                {StringDecoder.GetString(1563753994), testsRunner.GetHashLog()},
                {StringDecoder.GetString(1563754109), testsRunner.GetHash2Log()},
                {StringDecoder.GetString(1563754097), testsRunner.GetGraphicsLog()},
                {StringDecoder.GetString(1563754080), testsRunner.GetMemoryLog()},
                {StringDecoder.GetString(1563754025), testsRunner.GetWriteLog()}
            };
            // Runs last, so the hash is taken after the run data above has been filled in; moving
            // it earlier would hash an incomplete object.
            Checksum = this.ToString();
        }

        [JsonIgnore]
        public int Id { get; set; }

        public int RenvatoVersion { get; set; }

        public string TestGuid { get; set; }

        public string Checksum { get; set; }

        [JsonConverter(typeof(DateConverter))]
        public DateTime Date { get; set; }

        public Score Score { get; set; }

        public System System { get; set; }

        public Dictionary<string, string> Verifications { get; set; }

        [JsonIgnore]
        public bool Checked { get; set; }

        [JsonIgnore]
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(CustomName))
                {
                    // Humanize with utcDate false treats Date as local time, matching the
                    // DateTime.Now stored in it; a run three hours old reads as the total score,
                    // the first separator string, "3 hours ago", then the closing string.
                    return $"{Score.TotalScore}{StringDecoder.GetString(1563750690)}{Date.Humanize(false)}{StringDecoder.GetString(1563750683)}";
                }

                return $"{Score.TotalScore}{StringDecoder.GetString(1563750690)}{CustomName}{StringDecoder.GetString(1563750683)}";
            }
        }

        [JsonIgnore]
        public string CustomName { get; set; }

        [JsonIgnore]
        public bool TabOpen { get; set; }

        public  string JSON(bool readable = true)
        {
            var formatting = Formatting.None;

            if (readable)
            {
                formatting = Formatting.Indented;
            }

            // Score's computed getters such as TotalScore are serialized too, since they are
            // public properties; only members marked JsonIgnore are left out.
            var json = JsonConvert.SerializeObject(this, formatting);

            return json;
        }

        public string HTML()
        {
            var html = StringDecoder.GetString(1563750675);

            // Where is lazy; ToArray()[0] below takes the first matching part and throws
            // IndexOutOfRangeException when System.Parts holds no part of that type.
            var cpu = this.System.Parts.Where(e => e.Type == StringDecoder.GetString(1563754045));

            var gpu = this.System.Parts.Where(e => e.Type == StringDecoder.GetString(1563754039));

            // Placeholders follow this argument order, from {0} for TotalScore through {18} for
            // ReadResult; a template index above 18 makes string.Format throw FormatException.
            return string.Format(html,
                Score.TotalScore,
                Date.ToString(StringDecoder.GetString(1563751911)),
                this.System.Os,
                cpu.ToArray()[0].Name,
                SystemInfo.FormatMhzAsGhz(this.Score.CpuClock),
                gpu.ToArray()[0].Name,
                SystemInfo.FormatRamSize(this.System.RamSize),
                this.Score.RamScore,
                this.Score.RamResult,
                this.Score.CpuScore,
                this.Score.FloatResult,
                this.Score.IntResult,
                this.Score.HashResult,
                this.Score.GpuScore,
                this.Score.GraphicsResult,
                this.Score.ComputeResult,
                this.Score.DiskScore,
                this.Score.WriteResult,
                this.Score.ReadResult);
        }

        /// <summary>
        ///     Returns a hash generated from the
        ///     Result object.
        /// </summary>
        /// <returns></returns>
        private new string ToString()
        {
            // Being private and declared new, this hides object.ToString only for calls made
            // inside this class; outside callers still get the inherited ToString.
            return Checks.GenerateHash(this);
        }

    }
}
