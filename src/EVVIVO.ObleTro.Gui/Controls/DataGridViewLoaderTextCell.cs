/*
 * Grid text cell that can draw an animated loader image at its left edge and shift its text to the
 * right of it. ShowLoader starts ImageAnimator and sets the flag, and HideLoader clears it and
 * stops the animation. Paint draws the cell without its text, then the text in the narrowed
 * bounds, then the image. Each frame change raises a cell-value-changed notification on the grid's
 * thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.Controls
{
    public sealed class DataGridViewLoaderTextCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Pixels left of the image and between the image and the text.
        /// </summary>
        private const int LeftPadding = 3;

        private readonly Image _image;

        private bool _displayLoader;

        public DataGridViewLoaderTextCell()
        {
            // Animate and StopAnimate must be called with this same object so the subscription
            // pairs up.
            _image = Properties.Resources.Loader;
        }

        public void ShowLoader()
        {
            // The handler only signals a new frame; the frame itself advances when Paint calls
            // UpdateFrames.
            ImageAnimator.Animate(_image, OnImageFrameChanged);
            _displayLoader = true;
        }

        public void HideLoader()
        {
            _displayLoader = false;
            ImageAnimator.StopAnimate(_image, OnImageFrameChanged);
        }

        protected override void Paint(
              System.Drawing.Graphics graphics,
              System.Drawing.Rectangle clipBounds,
              System.Drawing.Rectangle cellBounds,
              int rowIndex,
              DataGridViewElementStates cellState,
              object value,
              object formattedValue,
              string errorText,
              DataGridViewCellStyle cellStyle,
              DataGridViewAdvancedBorderStyle advancedBorderStyle,
              DataGridViewPaintParts paintParts)
        {
            // Without the loader the cell paints exactly like a plain text cell.
            if (!_displayLoader)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            // First pass paints background and borders but leaves out the text so it is not drawn
            // at its usual position.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle,
                paintParts & ~(DataGridViewPaintParts.ContentForeground));
            var textCellBounds = cellBounds;

            // With a 16-pixel-wide image the text starts 19 pixels further right and loses 19
            // pixels of width.
            textCellBounds.X = textCellBounds.X + (_image.Size.Width + LeftPadding);
            textCellBounds.Width = textCellBounds.Width - (_image.Size.Width + LeftPadding);

            // paint value right from the image
            base.Paint(
                graphics,
                clipBounds,
                textCellBounds,
                rowIndex,
                cellState,
                value,
                formattedValue,
                errorText,
                cellStyle,
                advancedBorderStyle,
                DataGridViewPaintParts.ContentForeground);

            // Vertically centred: a 22-pixel cell and a 16-pixel image give a Y offset of 3.
            var imageBounds = new Rectangle(
                cellBounds.Location.X + LeftPadding,
                cellBounds.Location.Y + (cellBounds.Height - _image.Height) / 2,
                _image.Size.Width,
                _image.Size.Height);

            // Clipping to the cell keeps the image inside cells smaller than it.
            imageBounds.Intersect(cellBounds);
            graphics.DrawImageUnscaledAndClipped(_image, imageBounds);

            // animate
            ImageAnimator.UpdateFrames(_image);
        }

        private void OnImageFrameChanged(object sender, EventArgs e)
        {
            // The animator calls from its own thread; the repaint is kicked off on the grid's thread.
            var grid = this.DataGridView;
            // Skips cells not in a grid and grids without a window handle, since BeginInvoke needs
            // a handle.
            if (grid != null && grid.IsHandleCreated)
            {
                // BeginInvoke queues the call and returns, so the animator thread does not wait
                // for the UI.
                grid.BeginInvoke((MethodInvoker)(() => RaiseCellValueChanged(new DataGridViewCellEventArgs(this.ColumnIndex, this.RowIndex))));
            }
        }
    }
}
