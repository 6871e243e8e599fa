/*
 * Base class for the UI tests: each instance makes a random temp folder, writes PNG files into it,
 * opens a path in the example form and pumps the Windows Forms message loop so that the controller
 * and the thumbnail thread can progress. Dispose closes the form and deletes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alletor.Crystal.Controls;
using CrystalExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrystalToolkit.Tests
{
    /// <summary>
    /// Makes images in a temp folder and opens them in the example form, which joins the controller.
    /// </summary>
    public class CrystalTestBase : IDisposable
    {
        protected string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected ExampleForm _form = null;

        public CrystalTestBase()
        {
            Directory.CreateDirectory(_folder);
        }

        protected string MakeImage(string name, int width, int height)
        {
            string path = Path.Combine(_folder, name);
            // Subfolder parts in the name, such as "sub/c.png", are created first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        protected CrystalPictureShowController Open(string path)
        {
            _form = new ExampleForm(path);
            _form.Show();
            // The form sets its controller's collector during message processing after Show, so
            // messages are pumped until it exists.
            while (_form.Controller.Collector == null)
                Application.DoEvents();
            return _form.Controller;
        }

        protected void Pump(int milliseconds)
        {
            // Messages keep being processed for the whole period, with 10 ms sleeps between
            // passes, so that timers and cross-thread updates run.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected int CountThumbnails()
        {
            int count = 0;
            foreach (CrystalImageItem item in _form.Controller.Collector.GridModel)
            {
                // Headers never get thumbnails, so they are counted as done, as are corrupt items;
                // the total then equals the model's count once thumbnailing has finished.
                if (item is CrystalGroupItem || item.ThumbnailImage != null || item.ImageCorrupted)
                    count++;
            }
            return count;
        }

        protected void WaitForThumbnails()
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // Gives up after 20 seconds, so a stuck thumbnailer makes the assertions fail instead
            // of hanging the test.
            while (CountThumbnails() < _form.Controller.Collector.GridModel.Count && DateTime.Now < end)
                Pump(20);
        }

        /// <summary>
        /// Raises a mouse event on a control as a real one would.
        /// </summary>
        protected void Mouse(Control control, string handler, int x, int y)
        {
            // The handler, such as "OnMouseDown", is a protected Control method, so it is found by
            // reflection and called with a single left-button click at (x, y).
            MethodInfo method = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            method.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        public void Dispose()
        {
            // The form is closed before the folder is deleted, and only if it is still open.
            if (_form != null && !_form.IsDisposed)
                _form.Close();
            Directory.Delete(_folder, true);
        }
    }
}
