using System;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Renvato.Model;
using Xunit;

public class CollectionAndJsonTests
{
    [Fact]
    public void ReplaceRangeSwapsTheContentsWithOneReset()
    {
        var list = new RangeObservableCollection<int>(new[] { 1, 2, 3 });
        var events = 0;
        list.CollectionChanged += (sender, e) =>
        {
            events++;
            Assert.Equal(NotifyCollectionChangedAction.Reset, e.Action);
        };

        list.ReplaceRange(new[] { 7, 8 });

        Assert.Equal(new[] { 7, 8 }, list);
        Assert.Equal(1, events);
    }

    [Fact]
    public void AResultsJsonKeepsItsDateAndLeavesOutTheLocalFields()
    {
        var date = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
        var result = new Result { Id = 42, CustomName = "mine", Checked = true, Date = date, TestGuid = "run", Score = new Score { IntResult = 9 } };

        var json = result.JSON(false);
        var back = JsonConvert.DeserializeObject<Result>(json);

        Assert.Equal(date, back.Date);
        Assert.Equal(9ul, back.Score.IntResult);
        Assert.DoesNotContain("mine", json);
        Assert.DoesNotContain("RenameCommand", json);
        Assert.DoesNotContain("\"Id\"", json);
    }
}
