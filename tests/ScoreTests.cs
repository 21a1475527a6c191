using Renvato.Common;
using Renvato.Model;
using Renvato.Model.Pro;
using Xunit;

public class ScoreTests
{
    private static Score Run(ulong speed)
    {
        return new Score
        {
            IntResult = speed, FloatResult = speed, HashResult = speed / 10, Hash2Result = speed / 10,
            RamResult = speed / 100, RamSize = 16384, GraphicsResult = speed, ComputeResult = speed,
            WriteResult = speed / 1000, ReadResult = speed / 1000
        };
    }

    [Fact]
    public void AFasterRunScoresHigherInEveryGroupAndInTotal()
    {
        Score slow = Run(1000000), fast = Run(4000000);

        Assert.True(fast.CpuScore > slow.CpuScore);
        Assert.True(fast.GpuScore > slow.GpuScore);
        Assert.True(fast.RamScore > slow.RamScore);
        Assert.True(fast.DiskScore > slow.DiskScore);
        Assert.True(fast.TotalScore > slow.TotalScore);
        Assert.Equal(slow.TotalScore, Run(1000000).TotalScore);
    }

    [Fact]
    public void TheTotalCombinesTheFourGroups()
    {
        var score = Run(1000000);
        var total = score.TotalScore;

        score.WriteResult = 0;
        score.ReadResult = 0;
        Assert.True(score.TotalScore < total);

        score.GraphicsResult = score.ComputeResult = 0;
        Assert.True(score.TotalScore < total);
        Assert.Equal(0, new Score().TotalScore);
    }

    [Fact]
    public void AScheduledRunScoresLikeTheSameRunOnTheResultPage()
    {
        var score = Run(2000000);
        var scheduled = new ScheduledTests
        {
            IntResult = (long)score.IntResult, FloatResult = (long)score.FloatResult, HashResult = (long)score.HashResult,
            RamResult = (long)score.RamResult, RamSize = score.RamSize
        };

        Assert.Equal(score.CpuScore, scheduled.CpuScore);
        Assert.Equal(score.RamScore, scheduled.RamScore);
    }

    [Fact]
    public void TheChecksumFollowsTheScoresAndTheSystem()
    {
        var result = new Result { TestGuid = "run", Score = Run(1000), System = new Renvato.Model.System { Os = "os", Parts = new System.Collections.Generic.List<Part> { new Part("cpu", "c") } } };
        var hash = Checks.GenerateHash(result);

        Assert.Equal(hash, Checks.GenerateHash(result));
        result.Score.IntResult++;
        Assert.NotEqual(hash, Checks.GenerateHash(result));
        result.Score.IntResult--;
        result.System.Parts[0].Name = "other cpu";
        Assert.NotEqual(hash, Checks.GenerateHash(result));
    }
}
