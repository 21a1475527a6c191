using System.Globalization;
using System.Linq;
using System.Text;
using Renvato.Model;

namespace Renvato.Common
{
    public static class Checks
    {
        /// <summary>
        ///     SHA-256 (hex) of a canonical string of the result's run id, scores and system data.
        /// </summary>
        public static string GenerateHash(Result result)
        {
            var score = result.Score;
            var system = result.System;
            var text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|",
                result.RenvatoVersion, result.TestGuid, score.IntResult, score.FloatResult, score.HashResult, score.Hash2Result,
                score.RamResult, score.GraphicsResult, score.ComputeResult, score.WriteResult, score.ReadResult,
                score.CpuClock, score.CpuCores);
            text.AppendFormat(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", system.Os, system.OsBuild, system.RamSize, system.RamType);
            foreach (var part in system.Parts ?? Enumerable.Empty<Part>())
            {
                text.Append('|').Append(part.Type).Append(':').Append(part.Name).Append(':').Append(part.Extra1).Append(':').Append(part.Extra2);
            }

            return RemoteCallClient.ReadText(text.ToString());
        }
    }
}
