using System.Runtime.InteropServices;

namespace VideoEditor.Bll
{
    /// <summary>
    /// Header of every frame on the server's pipe, sent as its marshalled bytes (8 in all) ahead
    /// of msg_valuelen bytes of UTF-8 text; msg_end 1 ends the session.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tgMessageHead
    {
        public short msg_end;
        public short msg_cmdtype;
        public int msg_valuelen;
    }
}
