using System.Collections;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.Controls
{
    /// <summary>
    /// Makes a combo box cell with a DataSource work under Mono as under the .NET Framework: it shows
    /// the DisplayMember of the item whose ValueMember is the cell's value (Mono shows the value
    /// itself), and a choice made in it stores the chosen item's ValueMember.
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
            // A choice made in the cell: Mono stores the editing control's text, the item's type name.
            ComboBox editor = null;
            grid.ControlAdded += (sender, e) => editor = e.Control as ComboBox ?? editor;
            grid.CellValueChanged += (sender, e) =>
            {
                var cell = e.RowIndex < 0 ? null : grid[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell;
                if (cell != null && cell.Value is string && editor != null && editor.SelectedItem != null && !string.IsNullOrEmpty(cell.ValueMember))
                {
                    cell.Value = Member(editor.SelectedItem, cell.ValueMember);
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
