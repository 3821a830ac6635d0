using System;
using System.Collections.Generic;
using System.IO;
using VideoEditor.Bll;
using VideoEditor.Bll.Common;

namespace Example
{
    /// <summary>
    /// Lists the media files of a folder, then starts the conversion server, asks it for a
    /// property of the first file and closes it. Run it from its output folder:
    /// Example.exe &lt;folder&gt;
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var files = new List<string>();
            FileOpration.GetFiles(args[0], ref files);
            foreach (var file in files)
                Console.WriteLine("{0}\t{1}", FileOpration.GetFileType(Path.GetExtension(file)), file);
            if (files.Count == 0)
                return 0;

            var client = VideoEditorClient.DefaultContext;
            if (!client.OpenNew("localhost", 1))
            {
                Console.WriteLine("The conversion server did not start.");
                return 1;
            }
            Console.WriteLine("Server answered: " + client.GetProperty(Path.GetFileName(files[0])));
            client.Close();
            return 0;
        }
    }
}
