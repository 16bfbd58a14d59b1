using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.Controls
{
    /// <summary>
    /// <see cref="DataGridView"/> column type for displaying text and
    /// "waiting" symbol in the corresponding rows.
    /// </summary>
    public sealed class DataGridViewLoaderTextColumn : DataGridViewColumn
    {
        /// <summary>
        /// New cells in this column are cloned from the template, so every row shows a
        /// DataGridViewLoaderTextCell.
        /// </summary>
        public DataGridViewLoaderTextColumn() {
            CellTemplate = new DataGridViewLoaderTextCell();
        }
    }
}
