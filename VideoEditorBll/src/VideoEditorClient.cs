/*
 * Runs a conversion server as a child process and talks to it over a local named pipe. OpenNew
 * first closes any earlier session. StartProcess then launches the server with the pipe name plus
 * port and the cache path as arguments, and a VideoEditorPipe connects to that pipe. On failure
 * the process is killed and a free pipe name is chosen for the next of up to five attempts.
 * Requests such as GetProperty and SendCommand each write one framed message and read one JSON
 * reply while holding _lock, so requests from different threads do not interleave. Close and
 * CloseAll tell the server to shut down, close the pipe and kill the process.
 */
using log4net;
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using VideoEditor.Bll.Factory;
using VideoEditor.Model;
using VideoEditor.Bll.Common;
using System.Diagnostics;
using System.IO.Pipes;
using System.Security.Principal;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VideoEditor.Bll
{   
    public class VideoEditorClient : IVideoEditorClient
    {
        #region 20220411

        /// <summary>
        /// Replaced by each StartProcess call, including retries; while it is null every request
        /// method returns its empty result.
        /// </summary>
        private VideoEditorPipe pipeClient;

        /// <summary>
        /// Shared instance; CloseAll closes its pipe too, whichever instance CloseAll is called on.
        /// </summary>
        public static IVideoEditorClient DefaultContext= new VideoEditorClient();

        public bool IsOpened
        {
            get
            {
                return _isOpened;
            }
        }
        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }
        }

        /// <summary>
        /// Held for a whole request and its reply; Monitor locks are reentrant, so Close can reach
        /// SendCommand through CloseServer while already holding it.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Id of the server started by the last StartProcess; 0 means no process is tracked.
        /// </summary>
        public int m_pid = 0;

        //服务exe文件名
        private string strMovieMakerFile = "SolreVioMovieConvertServer.exe";
        private string strMovieMakerName = "SolreVioMovieConvertServer";
        private string pipeName = "Convert";
        public int RetryCount = 60;

        private bool _isClosed = false;
        private bool _isOpened = false;
        /// <summary>
        /// Settings come from the executable's own config file. ServiceName sets both the process
        /// name used by GetProcessesByName and the executable name (name plus ".exe"), PipeName
        /// sets the pipe prefix, and missing keys keep the defaults.
        /// </summary>
        public VideoEditorClient()
        {
            var serviceName = "SolreVioMovieConvertServer";
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var serviceNameKey = "ServiceName";
            if (config.AppSettings.Settings.AllKeys.Contains(serviceNameKey))
            {
                serviceName = config.AppSettings.Settings[serviceNameKey].Value;
            }

            var pipeNameKey = "PipeName";
            if (config.AppSettings.Settings.AllKeys.Contains(pipeNameKey))
            {
                pipeName = config.AppSettings.Settings[pipeNameKey].Value;
            }

            strMovieMakerName = serviceName;
            strMovieMakerFile = serviceName + ".exe";          
        }

        public bool OpenNew(string ip, int nPort)
        {
            int curPort = nPort;
            bool result = false;


            int currentCount = 0;
            int maxCount = 5;

            // Shuts down any earlier server and pipe first; this sets _isClosed, which is cleared
            // again after the loop.
            Close();

            // At most maxCount starts are tried; the loop stops at the first start whose pipe
            // connects.
            while (!result && currentCount < maxCount)
            {
                result = this.StartProcess(curPort);

                if (!result)
                {
                    this.KillProcess();
                    // The replacement port is always derived from the original nPort, not from the
                    // last one tried, and skips pipe names that already exist.
                    curPort = CheckNamePipePortExist(nPort);
                    if (curPort != nPort)
                    {
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.UserOperation, "************************************", null);
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.UserOperation, string.Format("namedpipe port {0} to {1}", nPort, curPort), null);

                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, "************************************", null);
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, string.Format("namedpipe port {0} to {1}", nPort, curPort), null);
                    }
                }

                currentCount++;
            }

            this._isOpened = result;
            this._isClosed = false;

            return result;
        }

        /// <summary>
        /// Returns nPort if no pipe named pipeName+nPort exists, otherwise the first free name in
        /// the series nPort*10+1, nPort*10+2 and so on. For example, with pipe name Convert and
        /// port 5, if Convert5 and Convert51 exist but Convert52 does not, the result is 52.
        /// </summary>
        private int CheckNamePipePortExist(int nPort)
        {
            int currentCount = 1;
            int currentPort = nPort;
            // The pipe list is read once, so pipes created after this call are not seen.
            var pipes = PipeUtil.GetPipes();
            var currentPipe = pipeName + currentPort;
            while (pipes.Exists(t => t == currentPipe))
            {
                currentPort = nPort * 10 + currentCount;
                currentPipe = pipeName + currentPort;
                currentCount++;
            }

            return currentPort;
        }


        /// <summary>
        /// Returns true only when the pipe connects, not merely when the process starts; any
        /// exception, such as a missing executable, is logged and gives false.
        /// </summary>
        public bool StartProcess(int nPort)
        {         
            try
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, string.Format("run {0} [process port {1}] start.", strMovieMakerFile, nPort), null);
                Process proc = new Process();
                proc.StartInfo.FileName = Path.Combine(PathUtils.AppPath, strMovieMakerFile);
                // Example: with pipe name Convert and port 5 the arguments are Convert5 followed
                // by the quoted cache path; ConnectPipe succeeds only if the server creates a pipe
                // with that same name.
                proc.StartInfo.Arguments = string.Format("{0}{1} \"{2}\"", pipeName, nPort, PathUtils.CachePath);
           
                // UseShellExecute must be false for output redirection to be allowed.
                proc.StartInfo.UseShellExecute = false;
                string debug = System.Configuration.ConfigurationManager.AppSettings.Get("IsDebug");
                // Only the exact value "1" turns on debug mode, which shows the server's console
                // window.
                bool isDebug = !string.IsNullOrEmpty(debug) && debug == "1";
                proc.StartInfo.CreateNoWindow = !isDebug;
                // Redirected output is read and dropped as it comes, so a server that writes a lot
                // to stdout never blocks on a full pipe buffer.
                proc.StartInfo.RedirectStandardOutput = true;//重定向输出                                                   
                bool startResult = proc.Start();
                proc.BeginOutputReadLine();
                // Stored so KillProcess and ProcessIsKill can pick this server out among processes
                // with the same name.
                this.m_pid = proc.Id;
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, string.Format("run {0} [process port {1}  process Id {2}] {3}.", strMovieMakerFile, nPort, proc.Id, (startResult ? "success" : "fail")), null);
                pipeClient = new VideoEditorPipe(string.Format("{0}{1}", pipeName, nPort), this, nPort);
                // Can wait up to the 60-second timeout in ConnectPipe while the server starts.
                bool connectPipeResult = pipeClient.ConnectPipe();
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, string.Format("run {0} [process port {1}  process Id {2}] connect namedpipe {3}.", strMovieMakerFile, nPort, proc.Id, (connectPipeResult ? "success" : "fail")), null);
                return connectPipeResult;
            }
            catch (Exception err)
            {
                string errorText = err.Message;
                errorText += " : ";
                errorText += this.strMovieMakerFile;
                errorText += "\n";
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "The underlying service failed to start：" + errorText + "ex:" + err, null);
                return false;
            }
        }


        public void Close()
        {
            lock(_lock)
            {
                // Sends the shut-down command while the pipe is still open, then closes the pipe
                // and kills the process.
                this.CloseServer();
                if(pipeClient != null)
                {
                    pipeClient.ClosePipe();                
                }
                this._isClosed = true;
                this._isOpened = false;
                this.KillProcess();
            }          
        }

        /// <summary>
        /// Unlike Close, kills every process with the server name, including ones started by other
        /// instances.
        /// </summary>
        public void CloseAll()
        {
            lock (_lock)
            {
                this._isClosed = true;
                this._isOpened = false;
                if(VideoEditorClient.DefaultContext!=null)
                {
                    VideoEditorClient.DefaultContext.ClosePipe();
                }
                this.ClosePipe();
                this.KillAll();
            }            
        }

        private void KillAll()
        {
            try
            {
                // Each process found is terminated from its own handle; a failure on one is logged
                // and the rest are still tried.
                Process[] ps = System.Diagnostics.Process.GetProcessesByName(this.strMovieMakerName);
                foreach (Process p in ps)
                {
                    if (p.HasExited == false)
                    {
                        try
                        {
                            ProccessUtil.KillProccess(p.Handle.ToInt32());
                        }
                        catch (Exception ex)
                        {
                            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, string.Format("close process {0} exception", p.Id), ex);
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, exp.StackTrace, exp);
            }

        }

        /// <summary>
        /// Leaves the server process running and m_pid unchanged; a CloseServer failure is logged,
        /// while an exception from closing the pipe reaches the caller.
        /// </summary>
        public void ClosePipe()
        {
            try
            {
                this.CloseServer();
            }
            catch (Exception err)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Close Server exception", err);
            }


            try
            {
                if (this.pipeClient != null)
                {
                    this.pipeClient.ClosePipe();
                }

            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// The reply is only logged; callers close the pipe afterwards whatever the server answers.
        /// </summary>
        private void CloseServer()
        {
            if (this.pipeClient != null)
            { 
                string cmd = CommandBuilder.BuildCommand(MovieCommand.CloseServer, null);
                bool result = SendCommand(cmd);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, string.Format("Close process({0})Server {1}", this.m_pid, result), null);  
            }
           
        }


        /// <summary>
        /// Kills only the process whose id matches m_pid; if no such process is listed, m_pid keeps
        /// its value.
        /// </summary>
        public void KillProcess()
        {
            if (this.m_pid > 0)
            {
                Process[] ps = System.Diagnostics.Process.GetProcessesByName(this.strMovieMakerName);
                foreach (var p in ps)
                {
                    if (p.Id == this.m_pid)
                    {
                        if (p.HasExited == false)
                        {
                            try
                            {
                                ProccessUtil.KillProccess(p.Handle.ToInt32());
                            }
                            catch (Exception ex)
                            {
                                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, string.Format("close process {0} exception", p.Id), ex);
                            }
                        }

                        // Reset even when the process had already exited.
                        this.m_pid = 0;
                    }
                }
            }

        }

        

        /// <summary>
        /// Polls the process list without any delay until no process with id m_pid remains, so the
        /// result is true whenever it returns; with m_pid 0 it returns at once.
        /// </summary>
        public bool ProcessIsKill()
        {
            bool isKill = true;
            if (this.m_pid > 0)
            {
                do
                {
                    isKill = true;
                    Process[] ps = System.Diagnostics.Process.GetProcessesByName(this.strMovieMakerName);

                    foreach (var p in ps)
                    {
                        if (p.Id == this.m_pid)
                        {
                            isKill = false;
                        }
                    }

                }
                while (!isKill);
            }
            return isKill;

        }



        public string GetProperty(string para)
        {
            lock(_lock)
            {
                // The round trip through UTF-8 returns the same text for well-formed strings.
                para = Unicode_UTF8(para);
                string valueResult = "";
                if (this.pipeClient == null)
                {
                    return "";
                }

                // The parameter passed to GetResult is used only in its error log.
                if (this.pipeClient.Send(para, 1))
                {
                    valueResult = this.pipeClient.GetResult(para);
                }
                // Empty when the send fails or the reply cannot be read.
                return valueResult;
            }
           
        }


        public bool VerifyExportCompleted(string command)
        {
            lock(_lock)
            {
                command = Unicode_UTF8(command);
                string valueResult = "";
                if (this.pipeClient == null) return false;
                if (this.pipeClient.Send(command, 1))
                {
                    valueResult = this.pipeClient.GetResult(command);
                }

                // The comparison ignores case, so "True" and "TRUE" count; an empty or any other
                // reply gives false.
                if (valueResult.ToLower() == "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
           
        }

        public int GetFramePos(string para)
        {
            lock(_lock)
            {
                para = Unicode_UTF8(para);
                string valueResult = "";
                if (this.pipeClient == null) return 0;
                {
                    if (this.pipeClient.Send(para, 1))
                    {
                        valueResult = this.pipeClient.GetResult(para);
                    }
                    // A reply that is not an integer makes int.Parse throw to the caller; an empty
                    // reply gives 0.
                    if (valueResult != "")
                    {
                        return int.Parse(valueResult);
                    }
                    return 0;
                }
            }                     
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        public bool SendCommand(string command)
        {
            lock(_lock)
            {
                string value = Unicode_UTF8(command);
                string valueResult = "";
                if (this.pipeClient == null) return false;
                {
                    if (this.pipeClient.Send(value, 1))
                    {
                        // The converted text is sent, while the original text goes to GetResult
                        // for its log only.
                        valueResult = this.pipeClient.GetResult(command);
                    }

                    if (valueResult.ToLower() == "true")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }            
        }

        /// <summary>
        /// 视频播放控制
        /// </summary>
        public bool PlayControl(string control)
        {
            lock(_lock)
            {
                string controlText = Unicode_UTF8(control);
                if (this.pipeClient == null) return false;
                {
                    string valueResult = "";
                    // Sent as given, without the UTF-8 round trip the other request methods apply.
                    if (this.pipeClient.Send(control, 1))
                    {
                        valueResult = this.pipeClient.GetResult(control);
                    }

                    if (valueResult.ToLower() == "true")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
           
        }

        /// <summary>
        /// Encodes the text as UTF-16, converts the bytes to UTF-8 and decodes them back. For
        /// well-formed text the result equals the input, while an unpaired surrogate comes out as
        /// the replacement character.
        /// </summary>
        public string Unicode_UTF8(string text)
        {
            Encoding utf8Encoding = Encoding.GetEncoding("utf-8");
            Encoding unicodeEncoding = System.Text.Encoding.Unicode;   //转换前的编码方式
            byte[] data = System.Text.Encoding.Unicode.GetBytes(text); //要转换的字符串
            data = System.Text.Encoding.Convert(unicodeEncoding, utf8Encoding, data);
            return utf8Encoding.GetString(data);
        }
        #endregion
    }


    /// <summary>
    /// Client end of a named pipe with fixed framing. Every message is a marshaled tgMessageHead
    /// followed by msg_valuelen bytes of UTF-8, and each Send is answered by one such frame whose
    /// payload is JSON.
    /// </summary>
    public class VideoEditorPipe
    {
        private string name = "";
        public VideoEditorPipe(string pipeName, VideoEditorClient client, int nPort)
        {
            name = pipeName;
            // Targets a pipe on the local machine (".") that is opened for both directions.
            this.pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.None);
            this.port = nPort;
            this.client = client;
        }

        private NamedPipeClientStream pipeClient;

        private int port;

        private VideoEditorClient client;

        ///  <summary>
        /// 连接管道
        ///  </summary>
        public bool ConnectPipe()
        {
            try
            {
                if (pipeClient == null) throw new ArgumentNullException("pipeClient");
                // Called again on a connected pipe, it returns true without reconnecting.
                if (this.PipeisConnected) return true;
                // Waits up to 60000 ms for the server to create the pipe; a timeout throws and is
                // reported as false.
                pipeClient.Connect(60000);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.UserOperation, string.Format("{0} connect {1}", port, pipeClient.IsConnected ? "success" : "fail"), null);
                return pipeClient.IsConnected;
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Exception, "Pipeline connection failed " + name + ":" + ex.ToString(), null);
                return false;
            }
        }


        /// <summary>
        /// Header and payload go out in one Write call. Example: input "abc" gives msg_valuelen 3;
        /// a non-ASCII character adds more than one to the count, since the length is in UTF-8
        /// bytes, not characters.
        /// </summary>
        public bool Send(string input, short comdType = 1)
        {
            try
            {
                // A disconnected pipe ends up in the catch below, so the caller only sees false.
                if (!this.PipeisConnected) throw new InvalidOperationException("Send Failed. " + Environment.NewLine + input + " " + Environment.NewLine + "Pipe " + name + " DisConnected");

                tgMessageHead head = new tgMessageHead();
                byte[] buffer = Encoding.UTF8.GetBytes(input);
                head.msg_end = 0;
                head.msg_cmdtype = comdType;
                head.msg_valuelen = buffer.Length;
                byte[] messageHeadBlock = StructTobyte(head);
                byte[] contentblock = messageHeadBlock.Concat(buffer).ToArray();
                pipeClient.Write(contentblock, 0, contentblock.Length);
                pipeClient.Flush();
                // On Windows, blocks until the server has read the whole frame. Mono cannot wait
                // for that, and the reply read that follows waits for the server all the same.
                try
                {
                    pipeClient.WaitForPipeDrain();
                }
                catch (PlatformNotSupportedException)
                {
                }

                return true;

            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "Pipe Name:" + name + " Failed to send data" + ex.ToString());
                return false;                
            }
        }

        public string GetResult(string param)
        {
            string r = string.Empty;
            int readSize = 0;
            int headSize = 0;
            int dataSize = 0;
            try
            {
                if (!this.PipeisConnected)
                    throw new InvalidOperationException("GetResult Failed. Pipe: " + name + " DisConnected." + param);

                tgMessageHead head = new tgMessageHead();
                headSize = Marshal.SizeOf(head);
                byte[] headBytes = new byte[headSize];
                // A reply can arrive in several reads: the whole header is read, then exactly
                // msg_valuelen bytes, so nothing of it is left for the next reply.
                readSize = this.ReadBlock(headBytes);
                head = this.BytesToStuct(headBytes);
                dataSize = head.msg_valuelen;
                byte[] dataBytes = new byte[dataSize];
                readSize += this.ReadBlock(dataBytes);
                // The payload must be a JSON object with a ReturnResultString field; any other
                // shape throws, is logged and leaves the result as "".
                JObject jb = (JObject)JsonConvert.DeserializeObject(new string(Encoding.UTF8.GetChars(dataBytes)));
                if (jb != null)
                {
                    r = jb["ReturnResultString"].ToString();
                }              
            }
            catch (Exception ex)
            {

                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, string.Format("Pipe:{0}{1}{2}{3} GetResult Failed:{4}{5}ReadSize:{6},HeadSize:{7},ValueSize:{8}", name, Environment.NewLine,
                    param, Environment.NewLine,
                    ex.StackTrace, Environment.NewLine,
                    readSize, headSize, dataSize));              
            }

            return r;
        }

        /// <summary>
        /// Reads until the block is full; a pipe closed before that throws.
        /// </summary>
        private int ReadBlock(byte[] block)
        {
            int offset = 0;
            // Example: for a 12-byte block, a first read of 8 bytes is followed by a read for the
            // remaining 4 at offset 8.
            while (offset < block.Length)
            {
                int size = pipeClient.Read(block, offset, block.Length - offset);
                if (size == 0) throw new EndOfStreamException("Pipe " + name + " closed.");
                offset += size;
            }
            return offset;
        }

        public void ClosePipe()
        {
            try
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, "Pipe:" + name + " Closeing");
                if (this.PipeisConnected)
                {
                    tgMessageHead head = new tgMessageHead();
                    // A header with msg_end 1 and no payload is sent before the stream is
                    // disposed; no reply is read.
                    head.msg_end = 1;
                    head.msg_cmdtype = 1;
                    head.msg_valuelen = 0;
                    byte[] messageHeadBlock = StructTobyte(head);
                    pipeClient.Write(messageHeadBlock, 0, messageHeadBlock.Length);
                    pipeClient.Flush();
                    // Mono cannot wait for the server to read the frame; the frame is sent all
                    // the same.
                    try
                    {
                        pipeClient.WaitForPipeDrain();
                    }
                    catch (PlatformNotSupportedException)
                    {
                    }
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, "Pipe:" + name + " Closed");
                }
                // A broken pipe is disposed as well, so its handle is released.
                pipeClient.Dispose();
             
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "Pipe:" + name + " Close Failed." + ex.StackTrace);
            }

        }
        public bool PipeisConnected
        {
            get { return pipeClient != null && pipeClient.IsConnected; }
        }

        /// <summary>
        /// The bytes follow the struct's marshaled layout, which the server must read the same way;
        /// the unmanaged buffer is freed even if copying fails.
        /// </summary>
        public byte[] StructTobyte(tgMessageHead structObj)
        {
            Int32 size = Marshal.SizeOf(structObj);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structObj, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Input shorter than the header gives a default header whose msg_valuelen is 0, so
        /// GetResult then reads no payload.
        /// </summary>
        public tgMessageHead BytesToStuct(byte[] bytes)
        {
            tgMessageHead obj = new tgMessageHead();
            try
            {
                //得到结构体的大小
                int size = Marshal.SizeOf(obj);
                //返回一个结构体
                if (size > bytes.Length)
                {
                    return new tgMessageHead();
                }
                IntPtr structPtr = Marshal.AllocHGlobal(size);
                //将byte数组拷贝到分配好的内存空间
                Marshal.Copy(bytes, 0, structPtr, size);
                //将内存空间转换为目标结构体
                obj = (tgMessageHead)Marshal.PtrToStructure(structPtr, obj.GetType());
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
                return obj;
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "Pipe:" + name + " BytesToStuct Failed：" + ex.ToString());
                return obj;
            }

        }
    }
}
