using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// A TrackBar whose background is a Color1 to Color2 gradient, or transparent in TransparentMode.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class CrystalFixedTrackBar : TrackBar
    {
        bool _transparentMode = false;
        Color _color1 = SystemColors.Control;
        Color _color2 = SystemColors.ControlDark;

        public CrystalFixedTrackBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // The track bar fills its back colour over the background, so the gradient shows
            // only through a transparent one.
            BackColor = Color.Transparent;
        }

        public bool TransparentMode {
            get { return _transparentMode; }
            set {
                _transparentMode = value;
                Invalidate();
            }
        }

        public Color Color1 {
            get { return _color1; }
            set {
                _color1 = value;
                Invalidate();
            }
        }

        public Color Color2 {
            get { return _color2; }
            set {
                _color2 = value;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_transparentMode)
            {
                base.OnPaintBackground(e);
                return;
            }

            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, _color1, _color2, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
