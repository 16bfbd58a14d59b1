using System.Drawing;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.Controls
{
    /// <summary>
    /// <see cref="RadioButton"/> whose text wraps at the width it is given, growing in height.
    /// </summary>
    public class WrappingRadioButton : RadioButton
    {
        private const int CheckMarkWidth = 20;

        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = proposedSize.Width > CheckMarkWidth && proposedSize.Width < int.MaxValue ? proposedSize.Width : Width;
            Size textSize = TextRenderer.MeasureText(Text, Font, new Size(width - CheckMarkWidth - Padding.Horizontal, 0), TextFormatFlags.WordBreak);
            return new Size(width, textSize.Height + Padding.Vertical + 4);
        }
    }
}
