// Stand-in for Telerik UI for WPF: the grid view, which is the WPF DataGrid.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        /// <summary>Holds back refreshing the rows until the returned object is disposed.</summary>
        public IDisposable DeferRefresh()
        {
            return Items.DeferRefresh();
        }
    }
}
