/*
 * Hosts a CrystalPictureTracker that fills a small, semi-transparent tool window. When the user
 * closes the window, it is only hidden, and the StopPictureTracking event is raised. That event
 * runs on a subscriber control's UI thread when the subscriber is a Control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Alletor.Crystal.Controls
	{
	public class CrystalTrackerForm : System.Windows.Forms.Form, ITrackerForm
		{
		private System.ComponentModel.IContainer components = null;    
        event EventHandler stopPictureTrackingHandler;
		public event System.EventHandler StopPictureTracking
        {add{ stopPictureTrackingHandler += value; }
          remove{ stopPictureTrackingHandler -= value; }
        }  
        

        CrystalPictureTracker pictureTracker;
        
        
        public CrystalTrackerForm( )		
            {
			InitializeComponent();            
			}

        public virtual CrystalPictureTracker Tracker
            {
            get { return pictureTracker; }
            }
        
        
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
            {            
            // Only user-initiated closes are intercepted, so closes from application exit or
            // Windows shutdown still close and dispose the form.
            if (e.CloseReason != CloseReason.UserClosing)
                return;
            Hide( );
                        
            // Cancelling the user's close keeps the form and its tracker alive, so the window can be
            // shown again after being hidden.
            e.Cancel = true;
            StopTrackingEvent();
            }

        protected virtual void StopTrackingEvent()
        {            
            if (stopPictureTrackingHandler != null)
            {
                EventArgs e = new EventArgs();
                // Target reflects only the last delegate in the invocation list. If it is a
                // Control, Invoke runs the whole handler chain synchronously on that control's
                // thread.
                if (stopPictureTrackingHandler.Target is System.Windows.Forms.Control)
                {
                    ((System.Windows.Forms.Control)stopPictureTrackingHandler.Target).Invoke(stopPictureTrackingHandler, new object[] { this, e });
                }
                else
                {
                    stopPictureTrackingHandler.Invoke(this, e);
                }
            }
           }
        
        protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if (components != null) 
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		
		/// <summary>
		/// The tracker is created here, so Tracker is non-null once construction finishes.
		/// </summary>
		private void InitializeComponent()
			{
            this.pictureTracker = new CrystalPictureTracker();
            this.SuspendLayout();
            // 
            // pictureTracker
            // 
            this.pictureTracker.BackColor = System.Drawing.Color.Transparent;
            this.pictureTracker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureTracker.Location = new System.Drawing.Point(0, 0);
            this.pictureTracker.Name = "pictureTracker";
            this.pictureTracker.Size = new System.Drawing.Size(134, 114);
            this.pictureTracker.TabIndex = 0;
            // 
            // CrystalTrackerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(134, 114);
            this.Controls.Add(this.pictureTracker);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CrystalTrackerForm";
            this.Opacity = 0.97;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TrackerForm";
            this.ResumeLayout(false);

			}

		}
	}
