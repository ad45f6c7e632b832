/*
 * Text box and label whose Text can be read and written from any thread: off the UI thread, the
 * access runs through Invoke, which blocks until the UI thread handles it.
 */
using System;
using System.Windows.Forms;

namespace AlraLio.Library
{
    // Santral okuma döngüleri kutuları kendi thread'lerinden yazar: Text her zaman UI thread'inde okunur ve yazılır.
    public class ThreadSafeTextBox : TextBox
    {
        public override string Text
        {
            get { return InvokeRequired ? (string)Invoke(new Func<string>(() => base.Text)) : base.Text; }
            set
            {
                if (InvokeRequired)
                    Invoke(new Action(() => base.Text = value));
                else
                    base.Text = value;
            }
        }
    }

    public class ThreadSafeLabel : Label
    {
        private string lastText;

        public override string Text
        {
            get { return InvokeRequired ? (string)Invoke(new Func<string>(() => base.Text)) : base.Text; }
            set
            {
                // Off the UI thread, a value equal to the last one set skips the blocking Invoke;
                // lastText is updated on every set, UI-thread sets included.
                if (!InvokeRequired)
                    base.Text = value;
                else if (value != lastText)
                    Invoke(new Action(() => base.Text = value));
                lastText = value;
            }
        }
    }
}
