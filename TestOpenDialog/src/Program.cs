/*
 * Shows a Windows Forms file picker for importing audio and video files, letting the user pick
 * several existing files, then writes each chosen path to the console on its own line.
 */
using System;

namespace TestOpenDialog
{
    class Program
    {
        /// <summary>
        /// Common file dialogs rely on COM and need a single-threaded apartment thread, so Main
        /// carries this attribute.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var d = new System.Windows.Forms.OpenFileDialog();
            d.Reset();
            d.AddExtension = false;
            d.ValidateNames = true;
            d.CheckPathExists = true;
            d.CheckFileExists = true;
            d.Multiselect = true;
            d.Title = "Import Media";
                // Filter entries come in description|patterns pairs, with patterns split by
                // semicolons; the first pair, all supported files, is the one the dialog shows at
                // start.
                d.Filter = "All Supported Files|" +
                           "*.mp4;*.mov;*.mkv;*.avi;*.wmv;" +
                           "*.m4v;*.xvid;*.asf;*.dv;*.mpeg;" +
                           "*.vob;*.webm;*.ogv;*.divx;*.3gp;" +
                           "*.mxf;*.ts;*.trp;*.mpg;*.flv;" +
                           "*.f4v;*.m2ts;" +
                           "*.mp3;*.wav;*.wma;*.aac;*.flac;" +
                           "*.aiff;*.ogg;*.m4a;*.ac3;*.m4b;" +
                           "*.m4r;|" +
                           "Video Files|" +
                           "*.mp4;*.mov;*.mkv;*.avi;*.wmv;" +
                           "*.m4v;*.xvid;*.asf;*.dv;*.mpeg;" +
                           "*.vob;*.webm;*.ogv;*.divx;*.3gp;" +
                           "*.mxf;*.ts;*.trp;*.mpg;*.flv;" +
                           "*.f4v;*.m2ts;|" +
                           "Audio Files|" +
                           "*.mp3;*.wav;*.wma;*.aac;*.flac;" +
                           "*.aiff;*.ogg;*.m4a;*.ac3;*.m4b;" +
                           "*.m4r;";
		
            // The dialog result is not checked, so cancelling still goes on to print whatever
            // FileNames holds.
            d.ShowDialog();

            string[] files = d.FileNames;
            if ( files != null )
            {
                foreach ( string s in files )
                    Console.WriteLine(s);
            }
            else
                Console.WriteLine("");
        }
    }
}
