/*
 * Carries the window message and key of a navigation key from the picture show's command-key
 * handling to KeystrokeNavigation handlers.
 */
using System;
using System.Windows.Forms;

namespace Alletor.Crystal.Controls
{
    public class CrystalKeystrokeEventArgs : EventArgs
    {
        public Message msg;
        public Keys keyData;

        public CrystalKeystrokeEventArgs(Message message, Keys keys)
        {
            msg = message;
            keyData = keys;
        }
    }
}
