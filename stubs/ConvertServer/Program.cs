// Stand-in for the conversion server, which renders video and is not part of this repository.
// It serves the pipe named by its first argument for one client and answers each request, so
// that VideoEditorClient can be run end to end; it converts and plays nothing.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ConvertServer
{
    class Program
    {
        // The client's tgMessageHead: short msg_end, short msg_cmdtype, int msg_valuelen.
        const int HeadSize = 8;

        static void Main(string[] args)
        {
            using (var pipe = new NamedPipeServerStream(args[0], PipeDirection.InOut, 1))
            {
                pipe.WaitForConnection();
                byte[] head = new byte[HeadSize];
                while (ReadFull(pipe, head) && BitConverter.ToInt16(head, 0) != 1)
                {
                    byte[] body = new byte[BitConverter.ToInt32(head, 4)];
                    if (!ReadFull(pipe, body))
                        break;
                    string request = Encoding.UTF8.GetString(body);
                    // Each request is written to the console, as a server logs its work.
                    Console.WriteLine(request);
                    string answer = Answer(request);
                    byte[] reply = Encoding.UTF8.GetBytes(new JObject(new JProperty("ReturnResultString", answer)).ToString(Formatting.None));
                    byte[] frame = new byte[HeadSize + reply.Length];
                    Array.Copy(head, 2, frame, 2, 2);
                    Array.Copy(BitConverter.GetBytes(reply.Length), 0, frame, 4, 4);
                    Array.Copy(reply, 0, frame, HeadSize, reply.Length);
                    pipe.Write(frame, 0, frame.Length);
                    pipe.Flush();
                }
            }
        }

        /// <summary>
        /// A command (a JSON action list) is taken as done; any other request, a query, is handed
        /// back as its own answer, as there is no player to ask.
        /// </summary>
        static string Answer(string request)
        {
            try
            {
                if (JToken.Parse(request) is JObject json && json["Action"] is JArray)
                    return "true";
            }
            catch (JsonException)
            {
            }
            return request;
        }

        static bool ReadFull(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }
    }
}
