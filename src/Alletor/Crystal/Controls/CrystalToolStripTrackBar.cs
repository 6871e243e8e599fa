using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using Alletor.Crystal.Controls;

namespace Alletor.Crystal.Controls
{
   [DesignerCategory("code"), ToolboxBitmap(typeof(resfinder), "CrystalToolkit.Resources.CrystalTrackBar.bmp")]
   [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip|ToolStripItemDesignerAvailability.StatusStrip)]
	public class CrystalToolStripTrackBar : ToolStripControlHost
	{
      private const int _defaultWidth = 100;
      private const int _defaultHeight = 16;

		/// <summary>
		/// The hosted control comes from a static factory because the base constructor needs it
		/// before any instance member can be used.
		/// </summary>
		public CrystalToolStripTrackBar() : base(CreateControlInstance())
		{
		}

		public CrystalFixedTrackBar CrystalTrackBar
		{
			get
			{
				// Returns null if Control is not a CrystalFixedTrackBar, and Value would then
				// throw.
				return Control as CrystalFixedTrackBar;
			}
		}

		private static Control CreateControlInstance()
		{
			CrystalFixedTrackBar trackBar = new CrystalFixedTrackBar();

			// In addition to any other initialization you need to do,
			// it is recommended that you set the AutoSize property to false and
			// explicitly size the hosted control in the constructor.
			trackBar.AutoSize = false;
         trackBar.Size = new Size(_defaultWidth, _defaultHeight);

			trackBar.TickStyle = TickStyle.None;

         trackBar.TransparentMode = false;

			return trackBar;
		}

		[DefaultValue(0)]
		public int Value
		{
			get
			{
				return CrystalTrackBar.Value;
			}
			set
			{
				CrystalTrackBar.Value = value;
			}
		}

		protected override void OnSubscribeControlEvents(Control control)
		{
			// Call the base so the base events are connected.
			base.OnSubscribeControlEvents(control);

			// Cast the control to a track bar control.
         CrystalFixedTrackBar trackBar = control as CrystalFixedTrackBar;

		   if (trackBar != null) 
				// Add the event.
				trackBar.ValueChanged += new EventHandler(trackBar_ValueChanged);
		}

		protected override void OnUnsubscribeControlEvents(Control control)
		{
			// Call the base method so the basic events are unsubscribed.
			base.OnUnsubscribeControlEvents( control );

            CrystalFixedTrackBar trackBar = control as CrystalFixedTrackBar;

	      // A new delegate removes the one added earlier because delegates compare equal by target
	      // and method.
	      if (trackBar != null)
				// Remove the event.
            trackBar.ValueChanged -= new EventHandler(trackBar_ValueChanged);
		}

		/// <summary>
		/// Passes the inner track bar as sender, not this host item.
		/// </summary>
		private void trackBar_ValueChanged(object sender, EventArgs e)
		{
			// Raise an event on the host to indicate that the 
			// value of the track bar changed.
			if (ValueChanged != null)
			{
				ValueChanged(sender, e);
			}
		}

		public event EventHandler ValueChanged;

      /// <summary>
      /// Matches the size set in the factory, 100 by 16, so the item and hosted control agree.
      /// </summary>
      protected override Size DefaultSize 
      {
         get
         {
            return new Size(_defaultWidth, _defaultHeight);
         }
      }

	}
}
