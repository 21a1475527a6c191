using System.Collections.Generic;
using OxyPlot;

namespace Renvato.Windows
{
    /// <summary>
    ///     Holds the information, the tab name, the graph data & the results
    ///     and is used for populating the tab control on the comparison page.
    /// </summary>
    public sealed class CompareItem
    {
        public string Header { get; set; }

        public PlotModel Plot { get; set; }

        public List<ResultData> ResultData { get; set; }

        public bool TabCanClose = true;
    }
}
