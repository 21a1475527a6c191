using System;
using System.IO;
using System.Linq;
using LiteDB;
using Renvato.Model;
using Renvato.Model.Pro;
using Xunit;

public class ResultRepositoryTests
{
    [Fact]
    public void KeepsInsertedAndRenamedResultsAcrossAReopen()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        try
        {
            var first = new Result { TestGuid = "a", Date = DateTime.Now, Score = new Score { IntResult = 5 }, System = new Renvato.Model.System() };
            var second = new Result { TestGuid = "b", Date = DateTime.Now, Score = new Score(), System = new Renvato.Model.System() };
            using (var store = new ResultRepository(file))
            {
                store.InsertOrUpdateResult(first);
                store.InsertOrUpdateResult(second);
                Assert.NotEqual(first.Id, second.Id);

                first.CustomName = "renamed";
                store.UpdateResult(first.Id, first);
                Assert.Equal(2, store.Results.Count);
            }

            using (var store = new ResultRepository(file))
            {
                Assert.Equal(new[] { "a", "b" }, store.Results.Select(e => e.TestGuid).OrderBy(e => e));
                var renamed = store.Results.Single(e => e.Id == first.Id);
                Assert.Equal("renamed", renamed.CustomName);
                Assert.Equal(5ul, renamed.Score.IntResult);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }
}

[Collection("history")]
public class BenchmarkHistoryTests : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

    public BenchmarkHistoryTests()
    {
        BenchmarkHistory.DatabasePath = _file;
        BenchmarkHistory.SetCpuId("cpu-id");
    }

    public void Dispose()
    {
        File.Delete(_file);
    }

    // What the Pro service writes.
    private void Record<T>(string collection, params T[] rows)
    {
        using (var db = new LiteDatabase(new ConnectionString { Filename = _file, Password = "cpu-id", Connection = ConnectionType.Shared }))
        {
            db.GetCollection<T>(collection).InsertBulk(rows);
        }
    }

    [Fact]
    public void SettingsHaveDefaultsUntilSavedThenReadBack()
    {
        Assert.True(BenchmarkHistory.IsInitialized());
        var defaults = BenchmarkHistory.GetSettings();
        Assert.False(defaults.EnableTemp || defaults.EnableSchedule || defaults.EnableBattery);

        BenchmarkHistory.SaveSettings(new Settings { EnableTemp = true, EnableSchedule = true, ScheduleInterval = 7 });
        BenchmarkHistory.SaveSettings(new Settings { EnableSchedule = true, ScheduleInterval = 3 });

        var saved = BenchmarkHistory.GetSettings();
        Assert.False(saved.EnableTemp);
        Assert.True(saved.EnableSchedule);
        Assert.Equal(3, saved.ScheduleInterval);
    }

    [Fact]
    public void TemperaturesAreFilteredByDateAndByTheLoadPredicate()
    {
        var now = DateTime.Now;
        Record("temperature",
            new Temperature { Date = now.AddDays(-10), Load = 90, Temp = 80 },
            new Temperature { Date = now.AddHours(-2), Load = 5, Temp = 40 },
            new Temperature { Date = now.AddHours(-1), Load = 70, Temp = 75 });

        var lastDay = BenchmarkHistory.GetTemperatures(now.AddDays(-1), e => e.Load < 100);
        Assert.Equal(new[] { 40, 75 }, lastDay.Select(e => e.Temp));
        Assert.Equal(new[] { 75 }, BenchmarkHistory.GetTemperatures(now.AddDays(-1), e => e.Load > 60).Select(e => e.Temp));
        Assert.Equal(3, BenchmarkHistory.GetTemperatures(now.AddDays(-30), e => e.Load < 100).Count);
    }

    [Fact]
    public void ScheduledTestsAreReadForTheTimeSpan()
    {
        var now = DateTime.Now;
        Record("scheduledtests",
            new ScheduledTests { Date = now.AddDays(-40), IntResult = 1 },
            new ScheduledTests { Date = now.AddDays(-3), IntResult = 2 });

        Assert.Equal(new[] { 2L }, BenchmarkHistory.GetScheduleForTimeSpan(now.AddDays(-7)).Select(e => e.IntResult));
        Assert.Equal(2, BenchmarkHistory.GetScheduleForTimeSpan(now.AddDays(-900)).Count);
    }

    [Fact]
    public void TheBatterySummaryShowsTheLatestCapacityOfTheDesign()
    {
        var now = DateTime.Now;
        Record("battery",
            new Battery { Date = now.AddDays(-1), FullChargeCapacity = 40000, DesignCapacity = 50000 },
            new Battery { Date = now.AddDays(-30), FullChargeCapacity = 50000, DesignCapacity = 50000 });
        var summary = new BatteryViewModel();

        summary.LoadBatteryData();
        summary.RefreshCapacity();

        Assert.Equal(2, summary.Batteries.Count);
        Assert.Equal("80%", summary.Capacity);
        Assert.True(summary.BatteryHistoryButtonEnabled);
    }
}
