namespace VideoEditor.Bll
{
    /// <summary>
    /// A client of the conversion server, as callers drive it through
    /// VideoEditorClient.DefaultContext.
    /// </summary>
    public interface IVideoEditorClient
    {
        bool IsOpened { get; }
        bool IsClosed { get; }
        bool OpenNew(string ip, int nPort);
        void Close();
        void CloseAll();
        void ClosePipe();
        bool SendCommand(string command);
        string GetProperty(string para);
        int GetFramePos(string para);
        bool VerifyExportCompleted(string command);
        bool PlayControl(string control);
        void KillProcess();
        bool ProcessIsKill();
    }
}
