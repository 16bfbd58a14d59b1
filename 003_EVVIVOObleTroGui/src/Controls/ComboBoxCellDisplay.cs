using System.Collections;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.Controls
{
    /// <summary>
    /// Shows in a combo box cell with a DataSource the DisplayMember of the item whose ValueMember is
    /// the cell's value, as the .NET Framework does; Mono's cell shows the value itself.
    /// </summary>
    internal static class ComboBoxCellDisplay
    {
        public static void Attach(DataGridView grid)
        {
            grid.CellFormatting += (sender, e) =>
            {
                var item = Item(grid, e.ColumnIndex, e.RowIndex, e.Value);
                if (item != null)
                {
                    e.Value = Member(item, ((DataGridViewComboBoxCell)grid[e.ColumnIndex, e.RowIndex]).DisplayMember);
                    e.FormattingApplied = true;
                }
            };
        }

        /// <summary>The item of a combo box cell's DataSource whose ValueMember is the value.</summary>
        private static object Item(DataGridView grid, int column, int row, object value)
        {
            var cell = row < 0 || column < 0 ? null : grid[column, row] as DataGridViewComboBoxCell;
            if (cell == null || value == null || string.IsNullOrEmpty(cell.ValueMember) || !(cell.DataSource is IEnumerable))
            {
                return null;
            }
            foreach (var item in (IEnumerable)cell.DataSource)
            {
                if (Equals(Member(item, cell.ValueMember), value))
                {
                    return item;
                }
            }
            return null;
        }

        private static object Member(object item, string name)
        {
            return item.GetType().GetProperty(name).GetValue(item, null);
        }
    }
}
