using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Renvato.Windows;
using Xunit;

public class StartAndReportTests
{
    [Fact]
    public async Task AMissingRegionalSatelliteIsLookedUpUnderItsParentCultureAndThenGivenUp()
    {
        var program = typeof(AssemblyResolver).Assembly;
        var request = new ResolveEventArgs(program.GetName().Name + ".resources, Version=1.0.0.0, Culture=de-DE, PublicKeyToken=null", program);

        var lookup = Task.Run(() => AssemblyResolver.OnAssemblyResolve(null, request));

        Assert.Same(lookup, await Task.WhenAny(lookup, Task.Delay(TimeSpan.FromSeconds(10))));
        Assert.Null(await lookup);
    }

    [Fact]
    public void AReportViewIsToldWhenTheLoadedHtmlArrives()
    {
        var report = new Nb3WindowViewModel();
        var changed = new List<string>();
        ((INotifyPropertyChanged)report).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

        report.ResultHtml = "<html></html>";

        Assert.Equal(new[] { nameof(Nb3WindowViewModel.ResultHtml) }, changed);
    }
}
