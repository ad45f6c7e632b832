/*
 * Shows timestamped messages in a WinForms text box and appends each one to an hourly file under
 * Log/year/month/day named after the box; AddLogBase updates the box on its UI thread, then
 * LogSave writes the same line.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AlraLio.Library
{
    public static class ZentatorLog
    {
        public static void AddLogBase(string txt, TextBox textBox)
        {
            if (textBox.InvokeRequired)
            {
                // From another thread the call reruns itself on the box's thread and returns, so
                // each message is written once.
                textBox.Invoke(new Action(() => AddLogBase(txt, textBox)));
                return;
            }
            textBox.Text += $"{DateTime.Now.ToString()}--> {txt}\r\n";
            // Putting the caret at the end lets ScrollToCaret show the newest line.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.ScrollToCaret();

            LogSave($"{DateTime.Now.ToString()}--> {txt}", textBox.Name);
        }
        private static void LogSave(string val, string txtBoxName)
        {
            // Exceptions are discarded, so a failed file write never reaches AddLogBase.
            try
            {
                if (string.IsNullOrEmpty(val))
                    return;

                DateTime serverTime = DateTime.Now;
                string folderPath = Path.Combine("Log", serverTime.Year.ToString(), serverTime.Month.ToString("D2"), serverTime.Day.ToString());

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // Dosya adı şimdiki saatten: yılaygün_saat_kutu.txt
                string fileName = $"{serverTime:yyyyMMdd_HH00}_{txtBoxName}.txt";
                // A message at 14:37 gets a file name ending in _1400, so each hour's lines share
                // one file per box.
                string logFilePath = Path.Combine(folderPath, fileName);

                if (!File.Exists(logFilePath))
                {
                    File.Create(logFilePath).Close();
                }

                FileStream stream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write);
                StreamWriter writeStream = new StreamWriter(stream);
                writeStream.WriteLine(val);
                writeStream.Flush();
                writeStream.Close();
                stream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
