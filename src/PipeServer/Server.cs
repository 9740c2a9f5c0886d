/*
 * Runs a named-pipe server. A background thread accepts connections, and each connection gets its
 * own thread that reads one UTF-16 XML request, dispatches it by command and writes back one
 * UTF-16 reply before closing the handle. MessageReceivedVect maps each command to listing,
 * transfer, delete, folder, ACL or dialog work. That work runs through the static AST object and
 * through operation messages that are posted to tc.QueueMC and awaited. Readers share the clients
 * list, locked on itself, and the static calvotecDisabled flag and calvotecMessages queue, guarded
 * by calvotecDisabledLock, which hold requests back in arrival order. Start must run before any
 * client is served, and Stop ends the accept loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;

using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Drawing;
using System.Xml.Serialization;

using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using BaseFileSystem;
using Shell32FileSystem;
using AmazonFileSystem;

using Cache;

using WindowForms;

using S3Transfer.Forms;

using ThreadMessagesSpace;
using OptionsSpace;
using Debugging;
using Util;
using Command = PipeServer.CommandEnum.Command;
using ThreadCentralSpace;

namespace PipeServer
{
	public class Server
	{
	    /// <summary>
	    /// Win32 values passed to CreateNamedPipe in ListenForClients. DUPLEX combined with
	    /// FILE_FLAG_OVERLAPPED is the open mode, and PIPE_TYPE_MESSAGE with PIPE_WAIT is the pipe
	    /// mode. PIPE_WAIT, being zero, is also passed as the default timeout.
	    /// </summary>
	    public const uint DUPLEX = (0x00000003);
	    public const uint FILE_FLAG_OVERLAPPED = (0x40000000);
		public const uint PIPE_TYPE_BYTE = 0x00000000;
		public const uint PIPE_TYPE_MESSAGE = 0x00000004;
		public const uint PIPE_WAIT = 0x00000000;
		/// <summary>
		/// Last-error code from ConnectNamedPipe when a client opened the instance before the call
		/// was made; ListenForClients treats it as a successful connection.
		/// </summary>
		public const int ERROR_PIPE_CONNECTED = 535;

		/// <summary>
		/// Paging limits for cmdList. A page ends once more than MAX_BATCH entries have been
		/// written or the XML writer's stream has grown past MAX_CHARS bytes.
		/// </summary>
		public const uint MAX_BATCH = 60000;
		public const uint MAX_CHARS =  4000;

		/// <summary>
		/// Used as the in and out buffer sizes of each pipe instance, the FileStream buffer and the
		/// size of each Read chunk, so a longer request arrives over several reads.
		/// </summary>
		public const int BUFFER_SIZE = 4096;

		private ThreadCentral tc;

		/// <summary>
		/// Holds the latest pipe instance made by the listener. Each loop pass replaces it, so it
		/// refers to the instance now waiting or the one just handed to a client, and Stop closes
		/// that one.
		/// </summary>
		private SafeFileHandle clientHandle;
		private string         pipeName =  "\\\\.\\pipe\\sisslepipe";
		private Thread listenThread;
		/// <summary>
		/// Loop condition of ListenForClients; Start sets it and Stop clears it.
		/// </summary>
		private bool   running;
		/// <summary>
		/// Connected clients. Access is guarded by locking the list itself, and SendMessage takes
		/// the same lock around every reply.
		/// </summary>
		private List<Client> clients;

		/// <summary>
		/// Static, so every Server instance and every reader thread share it. All UI, folder and
		/// dialog work in MessageReceivedVect goes through it.
		/// </summary>
		private static IAST aST;

		// Public
		public static bool calvotecDisabled = false;
		/// <summary>
		/// Guards both calvotecDisabled and calvotecMessages. While the flag is set, or while any
		/// request is already queued, Read queues each new request and holds it back until the flag
		/// clears and the request is first in line.
		/// </summary>
		public static object calvotecDisabledLock = new object();
		/// <summary>
		/// FIFO of held request texts. A reader removes only the head, and only when the head
		/// equals its own text.
		/// </summary>
		public static Queue<string> calvotecMessages = new Queue<string>();

		public SafeFileHandle ClientHandle
		{
		    get { return clientHandle; }
		    set { clientHandle = value; }
		}

		public string PipeName
		{
		    get { return pipeName; }
		    set { pipeName = value; }
		}

		public bool Running
		{
		    get { return running; }
		    set { running = value; }
		}

		/// <summary>
		/// Only stores tc, which is used later to post operation messages, and creates the client
		/// list; nothing listens until Start is called.
		/// </summary>
		public Server( ThreadCentral _tc)
		{
		    tc = _tc;
		    clients = new List<Client>();
		}

		[DllImport("kernel32.dll", SetLastError = true)] static extern void    DebugBreak();
		[DllImport("kernel32.dll", SetLastError = true)] static extern int     GetLastError();
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern SafeFileHandle CreateNamedPipe(
		   String            pipeName,    // string for the named pipe
		   uint              dwOpenMode,  // must be DUPLEX or FILE_FLAG_OVERLAPPED
		   uint              dwPipeMode,  // same as CreatePipe
		   uint              nMaxInstances,
		   uint              nOutBufferSize,
		   uint              nInBufferSize,
		   uint              nDefaultTimeOut,
		   IntPtr            lpSecurityAttributes // default security
		);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool DisconnectNamedPipe(SafeFileHandle hNamedPipe);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern int ConnectNamedPipe(SafeFileHandle hNamedPipe, IntPtr lpOverlapped);

/// <summary>
/// Per-connection state. The listener fills in handle, Read opens stream over it, and SendMessage
/// writes the reply through stream.
/// </summary>
public class Client
{
    public SafeFileHandle handle;
    public FileStream stream;

    public Client()
    {
    }
}

    public static IAST AST
    {
        get { return aST; }
        set { aST = value; }
    }


    /// <summary>
    /// Exceptions while creating or starting the thread are ignored; in that case running is not
    /// set to true.
    /// </summary>
    public void Start()
    {
        try
        {
        ThreadStart listenThreadProc = new ThreadStart(ListenForClients);
        listenThread = new Thread(listenThreadProc);
        listenThread.Name = "PipeServer";
        listenThread.SetApartmentState(ApartmentState.MTA);
        listenThread.IsBackground = true;
        listenThread.Start();
        // running is set only after the thread has started. The listener's opening sleep leaves
        // time for this before its while loop first tests the flag; a loop that found the flag
        // still false would end at once.
        running = true;
        }
        catch ( Exception e )
        {
        }
    }

    /// <summary>
    /// Only the listener's current instance is disconnected and closed; each connected client's
    /// handle is closed by its own Read thread. The loop sees running false only at the top of its
    /// next pass.
    /// </summary>
    public void Stop()
    {
        // No handle yet when the server is stopped before it began listening.
        if (ClientHandle != null)
        {
            DisconnectNamedPipe(ClientHandle);
            ClientHandle.Close();
        }

        running = false;
    }

    static private Bug dbg = new Bug();

    /// <summary>
    /// Returns true only when the bucket parsed from the path has an entry in Ut.BucketInfo whose
    /// CalvotecBucket is true. A path that fails to parse or a bucket with no entry throws inside
    /// the try and yields false.
    /// </summary>
    private bool WritingToCalvotecBucket(string remote)
    {
        try
        {
            BucketAndKeyName bnk = new BucketAndKeyName(remote);
            BucketClass bci = Ut.BucketInfo[ bnk.BucketName ];
            if ( bci.CalvotecBucket == true)
            {
                return true;
            }
        }
        catch
        {}
        // Fall if we have never seen the bucket, and for other reasons 

        return false;

    }

    private void ListenForClients()
    {
        // mm roundabout gets round an invalidhandlev3 problem
        int startupDelay = 2000;
        // Besides the reason given above, this pause leaves time for Start to set running to true
        // before the loop below tests it.
        System.Threading.Thread.Sleep(startupDelay);
        
        try
        {
        while (running)
        {
            // Each pass makes a new instance under the same pipe name, with up to 255 instances,
            // so clients already connected keep their own instances while the next client is
            // awaited.
            clientHandle = CreateNamedPipe(pipeName, FILE_FLAG_OVERLAPPED | DUPLEX, PIPE_TYPE_MESSAGE, 255, BUFFER_SIZE, BUFFER_SIZE, PIPE_WAIT, IntPtr.Zero);
            dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3434, (int)MAX_CHARS, 7, "ListenForClients pipe: IsClosed: ",  clientHandle.IsClosed);
            dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3434, (int)MAX_CHARS, 7, "ListenForClients pipe: IsInvalid: ",  clientHandle.IsInvalid);
            // An invalid or closed handle returns from the thread and ends listening for good;
            // only a new call to Start listens again.
            if (clientHandle.IsInvalid) return;
            if (clientHandle.IsClosed)
            {
                dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3435, (int)MAX_CHARS, 7, "ListenForClients pipe already closed: IsClosed: ",  clientHandle.IsClosed);
                dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3435, (int)MAX_CHARS, 7, "ListenForClients pipe already closed: IsInvalid: ",  clientHandle.IsInvalid);
                return;
            }
    // Blocks until a client opens this instance. A non-zero return means success; zero is examined
    // through the last error below.
    int i = ConnectNamedPipe(clientHandle, IntPtr.Zero);
// A client that connected before the call is connected too (ERROR_PIPE_CONNECTED); on a failure
// the next instance of the pipe waits for the next client
if (i==0)
{
    int q = GetLastError();
    if (q != ERROR_PIPE_CONNECTED)
    {
        clientHandle.Close();
        continue;
    }
}
            // The handle now belongs to this client. Its Read thread closes the handle and removes
            // the client once the exchange ends.
            Client c = new Client();

            c.handle = clientHandle;

            lock (clients)
            {
                clients.Add(c);
            }
            
            // One thread per connection, so a slow request or a request held in the queue does not
            // delay accepting the next client.
            Thread readThread = new Thread(new ParameterizedThreadStart(Read));
            readThread.Start(c);
        }
        }
        catch(Exception e)
        {
        }
    }

    /// <summary>
    /// Serves exactly one request per connection: it reads the whole request, waits its turn if
    /// held, dispatches it, replies and then closes. The client must open the pipe again for each
    /// new request.
    /// </summary>
    private void Read(object clientObj)
    {
        Client client = (Client)clientObj;
        if (client.handle.IsClosed)
        {
            dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3435, (int)MAX_CHARS, 7, "ListenForClients pipe already closed: IsClosed: ",  clientHandle.IsClosed);
            dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3435, (int)MAX_CHARS, 7, "ListenForClients pipe already closed: IsInvalid: ",  clientHandle.IsInvalid);
            return;
        }
        // Now the filestream            
        client.stream = new FileStream(client.handle, FileAccess.ReadWrite, BUFFER_SIZE, true);

        byte[] buffer = new byte[BUFFER_SIZE];

        UnicodeEncoding encoder = new UnicodeEncoding();

        MemoryStream ms = new MemoryStream();
        String messageStr = "";
        int bytesRead = 0; 
        // Chunks are appended to ms until a read returns fewer than BUFFER_SIZE bytes. For
        // example, a 5000-byte request reads 4096 bytes, then 904 bytes, and stops. A read
        // exception ends the loop and keeps whatever arrived before it.
        do
        {
            bytesRead = 0;
	        try
            {
                bytesRead = client.stream.Read(buffer, 0, BUFFER_SIZE);
            }
            // On a forcible shutdown we end up receiving an Exception
            catch
            {
                break;
            }
            ms.Write(buffer,0,bytesRead);
            } while (bytesRead >= BUFFER_SIZE);

            // GetBuffer returns the whole backing array, which can be longer than the data, so
            // ms.Length bounds the decode. UTF-16 uses two bytes per char, so 904 bytes give 452
            // chars.
            messageStr = encoder.GetString(ms.GetBuffer(),0,(int) ms.Length);

            // Suspend responses to Calvotec, until earlier ones are completed and 
            // Calvotec has sent OPs Complete
            // Comms mixed up otherwise eg DisplayList will become wide because of the mixes up

                bool noWait = false;
                // The test and the enqueue happen under one lock, so a new request cannot pass
                // ahead of requests already waiting between those two steps.
                lock(calvotecDisabledLock)
                {
                    if (calvotecMessages.Count>0 || calvotecDisabled)
                    {
                        calvotecMessages.Enqueue(messageStr);
                        noWait = true;
                    }
                }
            // When the queue was empty and the flag was clear, the request is never queued and
            // goes straight to dispatch.
            if (noWait)
            {
                // Polls every 100 ms until the flag is clear and this request's text is at the
                // head, then takes it off the queue. Two identical texts each remove one entry, so
                // the queue still shrinks by one per reader.
                while (true)
                {
                    lock (calvotecDisabledLock)
                    {
                        // Each reader takes its own message, so each client gets its own answer
                        if (calvotecMessages.Count > 0 && !calvotecDisabled && calvotecMessages.Peek() == messageStr)
                        {
                            messageStr = calvotecMessages.Dequeue();
                            break;
                        }
                    }
                    Thread.Sleep(100);
                }
            }
        try
        {
            // Dispatch and reply both run on this reader's thread; the reply goes out through
            // client.stream before the stream is closed.
            MessageReceivedVect(client, messageStr);

        dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3434, (int)MAX_CHARS, 7, "Read Colsing pipe: IsClosed: ",  clientHandle.IsClosed);
        dbg.bugBool(new StackTrace(true).GetFrame(0).GetFileLineNumber(), 3434, (int)MAX_CHARS, 7, "Read Colsing pipe: IsInvalid: ",  clientHandle.IsInvalid);

// Destroy just the filestream lest closing or associating stream with subsequent handles get confused
        client.stream.Close();
        }
        // The client has gone before its reply: the pipe is broken
        catch (IOException)
        {
        }

        // The handle is closed after the stream and before removal from the list. This runs even
        // when the reply failed with an IOException.
        client.handle.Close();
        lock (clients)
        {
            clients.Remove(client);
        }    
    
    }

    /// <summary>
    /// The lock on clients lets only one reply be written at a time across all readers. The
    /// appended null char is encoded as two zero bytes that end the reply; for example, "ok"
    /// becomes 6 bytes.
    /// </summary>
    public void SendMessage(Client client, string message)
    {
        lock (clients)
        {
message+="\x00";
            UnicodeEncoding encoder = new UnicodeEncoding();
            byte[] buffer = encoder.GetBytes(message);

            client.stream.Write(buffer, 0, buffer.Length);
            client.stream.Flush();
        }
    }                  

        /// <summary>
        /// Returns null without calling anything while Options.JustDoIt is set; otherwise it
        /// forwards the delegate and arguments to AST.Invoke and returns the result.
        /// </summary>
        public static object ASTInvoke(Delegate method, params object[] args)
        {
            if (OptionsSpace.Options.JustDoIt)
            {
                return null;
            }
            return AST.Invoke(method, args);
        }

        /// <summary>
        /// Parses the request XML, turns its Cmd string into a Command and runs the matching case.
        /// Errors are gathered in err instead of stopping the reply, and any exception is turned
        /// into a fail reply with its message. A reply is always sent to the client at the end.
        /// </summary>
        public void MessageReceivedVect(Client client, string mes)
        {
            bool reply = true;
            Answer ans = new Answer();
            Error err = new Error();

            VectorCommands myPipevar = new VectorCommands();
            // cmd starts as cmdError, so a request that fails to parse still gets a Results reply
            // with a fail summary from XmlAnswer.
            Command cmd = Command.cmdError;
            try
            {
                myPipevar.ProcessXML(mes);
                cmd = CommandEnum.StringToCommand(myPipevar.Cmd);
                switch (cmd)
                {
                case Command.cmdList:
                {
                    List<Commxx> vs3 = myPipevar.Vs3;
                    // MoreItemsNumber carries the More value from a previous page; -1 means start
                    // from the first item.
                    int skip = int.Parse(myPipevar.MoreItemsNumber);
                    if (skip == -1)
                    {
                        skip = 0;
                    }
                    // "/$/" names the top level, and all of its entries get Folder code "3". Lower
                    // levels use "1" for folders and "2" for everything else.
                    bool isRoot = vs3[0].Name == "/$/";
                    MemoryStream ms = new MemoryStream();
                    XmlTextWriter w = new XmlTextWriter(ms, new UnicodeEncoding());
                    S3Folder listFolder = new S3Folder(vs3[0].Name);
                    w.WriteStartElement("ListBucketResult");
                    w.WriteStartElement("Contents");
                    int position = 0;
                    int written = 0;
                    bool more = false;
                    IBaseFolderItems listItems = listFolder.Items();
                    int total = listItems.Count;
                    foreach (IBaseFolderItem listItem in listItems)
                    {
                        position++;
                        // Items are counted down through skip and only written once it goes
                        // negative. With skip 40, items 1 to 40 are passed over and item 41 is the
                        // first Entry.
                        if (--skip < 0)
                        {
                            w.WriteStartElement("Entry");
                            w.WriteElementString("Folder", isRoot ? "3" : (listItem.IsFolder ? "1" : "2"));
                            w.WriteElementString("Name", listItem.Name);
                            w.WriteElementString("Size", listItem.Size.ToString());
                            w.WriteEndElement();
                            // The limits are tested after an entry is written, so a page can run
                            // one entry past MAX_CHARS. When the entry just written is the last
                            // item, more is never set, so a complete listing ends with More of -1.
                            if (++written > MAX_BATCH || w.BaseStream.Length > MAX_CHARS)
                            {
                                if (position != total)
                                {
                                    more = true;
                                    break;
                                }
                            }
                        }
                    }
                    w.WriteEndElement();
                    // More is the number of items consumed so far, which is the skip for the next
                    // request. For example, if the stream passes 4000 bytes at item 40 of 300,
                    // More is 40 and the next page starts at item 41.
                    w.WriteElementString("More", more ? position.ToString() : "-1");
                    w.WriteEndElement();
                    w.Flush();
                    // As in Read, GetBuffer can be longer than the written XML, so ms.Length
                    // bounds the decode.
                    byte[] bs = ms.GetBuffer();
                    UnicodeEncoding enc = new UnicodeEncoding();
                    ans.value = enc.GetString(bs, 0, (int)ms.Length);
                    break;
                }

                case Command.cmdPCToS3:
                {
                    // Shows the destination remote folder before the sources are resolved.
                    RemoteNewFolder(myPipevar.Vs3[0].CurrDir);
                    ArrayList filesItems = new ArrayList();
                    IBaseFolderItems foldItems = null;
                    bool first = true;

                    // Every source name is looked up in the parent folder of the first name only,
                    // so all names must share that folder. The first name not found stops the loop
                    // with "Cannot find".
                    foreach (Commxx comxx in myPipevar.Vpc)
                    {
                        if (first)
                        {
                            Shell32FileSystem.ShellFolder folderTwo = new ShellFolder(PathBuilder.ParentOfFolder(comxx.Name));
                            foldItems = folderTwo.Items();
                            first = false;
                        }
                        BaseFileSystem.IBaseFolderItem item = FindInFolder(comxx.Name, foldItems);
                        if (item == null)
                        {
                            // Bad user input no more processing
                            err.errorNo = 1;
                            err.errorStr = "Cannot find " + comxx.Name;
                            break;
                        }
                        filesItems.Add(item);
                    }
                    if (err.errorNo != 0)
                        break;
                    TransferStatusLoad(Operations.OpLocalToRemote);
                    ContextPWS contextPWS = new ContextPWS(Operations.OpLocalToRemote, filesItems, AST.LocalFileSystem, AST.S3RemoteFileSystem, AST);
                    CentralCommMsg cm = new CentralCommMsg(CMType.GuiRequestsOperation, contextPWS);
                    cm.procAre = new AutoResetEvent(false);
                    // Posts the operation request together with its own AutoResetEvent and waits;
                    // cm.Status is read only after this call returns.
                    tc.QueueMC.ProduceAndWait(cm, cm.procAre);
                    // Once the operation returns, the controls are locked and the transfer status
                    // window is closed, the same order used in the other transfer cases.
                    LockTheControls(true);
                    KillTransfer();
                    // A false status becomes a fail reply with fixed text; the user has already
                    // been shown the problem.
                    if (cm.Status == false)
                    {
                        // Error user has seen a grumpy outburst from program
                        err.errorNo = 1;
                        err.errorStr = "Brilliant";
                    }
                    break;
                }

                case Command.cmdS3ToPC:
                {
                    LocalNewFolder(myPipevar.Vpc[0].CurrDir);
                    ArrayList filesItems = new ArrayList();
                    IBaseFolderItems foldItems = null;
                    bool first = true;

                    foreach (Commxx comxx in myPipevar.Vs3)
                    {
                        // "/$/" is the top-level name, which is rejected here as a source; the
                        // loop stops at the first such name.
                        if (comxx.Name == "/$/")
                        {
                            err.errorNo = 1;
                            err.errorStr = "/$// received - should be detected before this";
                            break;
                        }
                        if (first)
                        {
                            BaseFileSystem.IBaseFolder folderTwo = new S3Folder(PathBuilder.ParentOfFolder(comxx.Name));
                            foldItems = folderTwo.Items();
                            first = false;
                        }
                        BaseFileSystem.IBaseFolderItem item = FindInFolder(comxx.Name, foldItems);
                        if (item == null)
                        {
                            // Bad user input - no more processing
                            err.errorNo = 1;
                            err.errorStr = "Cannot find " + comxx.Name;
                            break;
                        }
                        filesItems.Add(item);
                    }
                    if (err.errorNo != 0)
                        break;

                    TransferStatusLoad(Operations.OpRemoteToLocal);
                    ContextPWS contextPWS = new ContextPWS(Operations.OpRemoteToLocal, filesItems, AST.LocalFileSystem, AST.S3RemoteFileSystem, AST);
                    CentralCommMsg cm = new CentralCommMsg(CMType.GuiRequestsOperation, contextPWS);
                    cm.procAre = new AutoResetEvent(false);
                    tc.QueueMC.ProduceAndWait(cm, cm.procAre);
                    LockTheControls(true);
                    KillTransfer();
                    if (cm.Status == false)
                    {
                        // User has seen grumpy windows - just make a note for other communications
                        err.errorNo = 1;
                        err.errorStr = "Brilliant";
                    }
                    break;
                }

                case Command.cmdS3ToS3:
                {
                    // The destination bucket and key come from Vpc[0].CurrDir, while the sources
                    // are taken from Vs3.
                    BucketAndKeyName bnk2 = new BucketAndKeyName(myPipevar.Vpc[0].CurrDir);
                    string copyBucket = bnk2.BucketName;
                    string copyKey = bnk2.KeyName;

                    RemoteNewFolder(myPipevar.Vpc[0].CurrDir);
                    ArrayList filesItems = new ArrayList();
                    IBaseFolderItems foldItems = null;
                    bool first = true;
                    foreach (Commxx comxx in myPipevar.Vs3)
                    {
                        if (first)
                        {
                            BaseFileSystem.IBaseFolder folderTwo = new S3Folder(PathBuilder.ParentOfFolder(comxx.Name));
                            foldItems = folderTwo.Items();
                            first = false;
                        }
                        BaseFileSystem.IBaseFolderItem item = FindInFolder(comxx.Name, foldItems);
                        if (item == null)
                        {
                            err.errorNo = 1;
                            err.errorStr = "Cannot find " + comxx.Name;
                            break;
                        }
                        filesItems.Add(item);
                    }
                    if (err.errorNo != 0)
                        break;

                    TransferStatusLoad(Operations.OpCopy);
                    ContextCopyPWS contextPWSCopy = new ContextCopyPWS(Operations.OpCopy, filesItems, copyBucket, copyKey, "", AST.LocalFileSystem, AST.S3RemoteFileSystem);
                    CentralCommMsg cmCopy = new CentralCommMsg(CMType.GuiRequestsOperation, contextPWSCopy);
                    cmCopy.procAre = new AutoResetEvent(false);
                    // cmCopy.Status is not read, so this command reports fail only when a source
                    // name cannot be found.
                    tc.QueueMC.ProduceAndWait(cmCopy, cmCopy.procAre);

                    LockTheControls(true);
                    KillTransfer();
                    break;
                }

                case Command.cmdDelete:
                {
                    RemoteNewFolder(myPipevar.Vs3[0].CurrDir);
                    ArrayList filesItems = new ArrayList();
                    IBaseFolderItems foldItems = null;
                    bool first = true;
                    Operations op;
                    foreach (Commxx comxx in myPipevar.Vs3)
                    {
                        if (comxx.Name == "/$/")
                        {
                            err.errorNo = 1;
                            err.errorStr = "/$// received - should be detected before this";
                            break;
                        }
                        if (first)
                        {
                            BaseFileSystem.IBaseFolder folderTwo = new S3Folder(PathBuilder.ParentOfFolder(comxx.Name));
                            foldItems = folderTwo.Items();
                            first = false;
                        }
                        BaseFileSystem.IBaseFolderItem item = FindInFolder(comxx.Name, foldItems);
                        if (item == null)
                        {
                            err.errorNo = 1;
                            err.errorStr = "Cannot find " + comxx.Name;
                            break;
                        }
                        filesItems.Add(item);
                    }
                    if (err.errorNo != 0)
                        break;
                    // A CurrDir of "/$/" means whole buckets are being deleted; any other folder
                    // means keys. Each check writes its reason into err, and the operation is
                    // posted only when err is still clear.
                    if (myPipevar.Vs3[0].CurrDir.CompareTo("/$/") == 0)
                    {
                        RemoteDeleteBucketCheck(filesItems, err);
                        op = Operations.OpRemoteDeleteBucket;
                    }
                    else
                    {
                        RemoteDeleteKeyCheck(filesItems, err);
                        op = Operations.OpRemoteDeleteKey;
                    }

                    if (err.errorNo == 0)
                    {
                        TransferStatusLoad(op);
                        ContextPWS contextPWS = new ContextPWS(op, filesItems, AST.LocalFileSystem, AST.S3RemoteFileSystem, AST);
                        CentralCommMsg cm = new CentralCommMsg(CMType.GuiRequestsOperation, contextPWS);
                        cm.procAre = new AutoResetEvent(false);
                        tc.QueueMC.ProduceAndWait(cm, cm.procAre);

                        LockTheControls(true);
                        KillTransfer();
                        if (cm.Status == false)
                        {
                            // User has seen a grumpy window - record this for management
                            err.errorNo = 1;
                            err.errorStr = "Brilliant";
                        }
                    }
                    break;
                }

                case Command.cmdMkDir:
                {
                    RemoteNewFolder(myPipevar.Vs3[0].CurrDir);
                    string testName = myPipevar.Vs3[0].Name;

                    // See if already there - never want to call s3 create Folder when already exists
                    IBaseFolderItems foldItems = new S3Folder(myPipevar.Vs3[0].CurrDir).Items();
                    IBaseFolderItem baseItem = null;
                    // Compares the last name component of the requested name with each entry in
                    // CurrDir, stopping at the first match.
                    foreach (IBaseFolderItem base01 in foldItems)
                    {
                        if (base01.Name == PathBuilder.GetLastName(testName))
                        {
                            baseItem = base01; break;
                        }
                    }
                    // Creation runs only when no match was found. An existing name gets an "ok"
                    // reply with no work done.
                    if (baseItem == null)
                    {
                        Order ord = null;
                        string rnm = PathBuilder.FormFolder(myPipevar.Vs3[0].CurrDir, testName);
                        BucketAndKeyName bk = new BucketAndKeyName(rnm);
                        ord = new OrdRemoteMkDir(bk.BucketName, bk.KeyName);
                        // Allow for queues of orders to be given to this asynchronous thread
                        List<Order> ords = new List<Order>();
                        ords.Add(ord);
                        if (ords.Count == 0)
                        {
                            return;
                        }

                        // Unlike the transfers, this sends a WorkSheet holding the single
                        // OrdRemoteMkDir order, using CMType.WorkSheetEditted.
                        WorkSheet wks = new WorkSheet(Operations.OpRemoteMkDir, ords);
                        CentralCommMsg cm = new CentralCommMsg(CMType.WorkSheetEditted, wks);
                        // Status is preset to true, so it stays true unless the consumer of the
                        // message sets it to false.
                        cm.Status = true;
                        cm.procAre = new AutoResetEvent(false);
                        tc.QueueMC.ProduceAndWait(cm, cm.procAre);
                        if (cm.Status == false)
                        {
                            // User has seen a grumpy window - record this for management
                            err.errorNo = 1;
                            err.errorStr = "Brilliant";
                        }
                    }
                    break;
                }

                case Command.cmdReadAcl:
                {
                    string aclName = myPipevar.Vs3[0].Name;
                    IBaseFolderItems foldItems = new AmazonFileSystem.S3Folder(myPipevar.Vs3[0].CurrDir).Items();
                    BaseFileSystem.IBaseFolderItem aclItem = null;
                    foreach (IBaseFolderItem item in foldItems)
                    {
                        if (item.Name == PathBuilder.GetLastName(aclName))
                        {
                            aclItem = item; break;
                        }
                    }
                    // When no entry matches, nothing happens and the reply is still "ok".
                    if (aclItem != null)
                    {
                        AST.ReadACL(aclItem.Path);
                    }
                    break;
                }

                case Command.cmdSetAcl:
                {
                    RemoteNewFolder(myPipevar.Vs3[0].CurrDir);
                    // reply is true at this point, so Standard resolves the names in S3 folders.
                    CentralCommMsg cm = Standard(myPipevar.Vs3, Operations.OpWriteAcl, reply);
                    LockTheControls(true);
                    KillTransfer();
                    if (cm.Status == false)
                    {
                        // User has seen a grumpy window - record this for management
                        err.errorNo = 1;
                        err.errorStr = "Brilliant";
                    }
                    break;
                }

                case Command.cmdSynch:
                case Command.cmdDisplay:
                {
                    RemoteNewFolder(myPipevar.Vs3[0].CurrDir);
                    ArrayList it2 = new ArrayList();
                    IBaseFolderItems its = null;
                    bool first2 = true;
                    // could be many types of files
                    foreach (Commxx comxx in myPipevar.Vs3)
                    {
                        if (comxx.Name == "/$/")
                        {
                            err.errorNo = 1;
                            err.errorStr = "/$// received - should be detected before this";
                            break;
                        }

                        if (first2)
                        {
                            AmazonFileSystem.S3Folder s3f2 = new S3Folder(PathBuilder.ParentOfFolder(comxx.Name));
                            its = s3f2.Items();
                            first2 = false;
                        }
                        BaseFileSystem.IBaseFolderItem it1 = FindInFolder(comxx.Name, its);
                        if (it1 == null)
                        {
                            err.errorNo = 1;
                            err.errorStr = "Cannot find " + comxx.Name;
                            break;
                        }
                        it2.Add(it1);
                    }
                    if (err.errorNo != 0)
                        break;
                    // DisplayBtn receives every resolved item and is called only when at least one
                    // item was found. cmdSynch and cmdDisplay share this path.
                    if (it2.Count > 0)
                        AST.DisplayBtn(it2);
                    break;
                }

                case Command.cmdExternalBuckets:
                    RemoteNewFolder("/$/");
                    AST.ExternalBuckets();
                    break;

                case Command.cmdCloudFront:
                    RemoteNewFolder("/$/");
                    AST.CloudFrontMenu();
                    break;

                case Command.cmdRemoteTreeFolderName:
                    ans.value = InvRemoteTreeFolderName();
                    break;

                case Command.cmdDlgNewFolderName:
                {
                    string dlgError = "";
                    ans.value = InvDlgNewFolderName(ref dlgError);
                    err.errorStr = dlgError;
                    if (!dlgError.Equals(""))
                    {
                        ans.value = "";
                        err.errorNo = 1;
                    }
                    break;
                }
                }
            }
            catch (System.Exception e)
            {
                err.errorNo = 1;
                err.errorStr = "Exception in MessageReceived - " + e.Message;
            }

            // cmdList sends its ListBucketResult XML as built, even when err has been set. Every
            // other command's ans.value is replaced here by the Results document.
            if (cmd != Command.cmdList)
            {
                ans.value = XmlAnswer(cmd, ans, err);
            }
            SendMessage(client, ans.value);
        }

        /// <summary>
        /// Runs the same lookup-and-post steps as the transfer cases. bS3 picks S3Folder or
        /// ShellFolder for the parent of the first name. It returns null without posting anything
        /// when a name is "/$/" or cannot be found.
        /// </summary>
        CentralCommMsg Standard(List<Commxx> vCommxx, Operations op, bool bS3)
        {
            ArrayList its = new ArrayList();
            BaseFileSystem.IBaseFolderItems foldItems = null;
            bool first = true;
            // could be many types of files
            foreach (Commxx comxx in vCommxx)
            {
                if (comxx.Name == "/$/")
                {
                    return null;
                }

                if (first)
                {
                    BaseFileSystem.IBaseFolder folder = null;
                    if (bS3)
                    {
                        folder = new S3Folder(PathBuilder.ParentOfFolder(comxx.Name));
                    }
                    else
                    {
                        folder = new ShellFolder(PathBuilder.ParentOfFolder(comxx.Name));
                    }
                    foldItems = folder.Items();

                    first = false;
                }
                BaseFileSystem.IBaseFolderItem item = FindInFolder(comxx.Name, foldItems);
                if (item == null)
                    return null;
                its.Add(item);
            }
            TransferStatusLoad(op);

            ContextPWS contextPWS = new ContextPWS(op, its, AST.LocalFileSystem, AST.S3RemoteFileSystem, AST);
            CentralCommMsg cm = new CentralCommMsg(CMType.GuiRequestsOperation, contextPWS);
            cm.procAre = new AutoResetEvent(false);
            tc.QueueMC.ProduceAndWait(cm, cm.procAre);

            return cm;
        }

        /// <summary>
        /// Builds the reply for every command except cmdList. For example, a successful cmdMkDir
        /// gives Results with Summary "ok". A failure gives Summary "fail" plus ErrorDetails
        /// holding err.errorStr, and Value is written only for the two name-returning commands.
        /// </summary>
        private string XmlAnswer(Command cmd, Answer ans, Error err)
        {
                        
            MemoryStream ms = new MemoryStream();
            XmlTextWriter w = new XmlTextWriter(ms, new UnicodeEncoding());
            w.WriteStartElement("Results");
            if (err.errorNo == 0)
            {
                // ok
                w.WriteElementString("Summary", "ok");
                if (cmd == Command.cmdRemoteTreeFolderName || cmd == Command.cmdDlgNewFolderName)
                {
                    w.WriteElementString("Value", ans.value);
                }
            }
            else
            {
                // not ok
                w.WriteElementString("Summary", "fail");
                w.WriteElementString("ErrorDetails", err.errorStr);
            }
            w.WriteEndElement();
            w.Flush();

            byte[] bs = ms.GetBuffer();

            UnicodeEncoding enc = new UnicodeEncoding();
            return enc.GetString(bs, 0, (int)ms.Length);
        }

        /// <summary>
        /// Any exception while showing the local folder is ignored, so the transfer request that
        /// called it carries on.
        /// </summary>
        void LocalNewFolder(string curdir)
        {
            try
            {
                bool WinFormView = false;
                if (WinFormView)
                {
                    AST.LocalNewFolderView(curdir);
                }
                else
                {
                    AST.LocalNewFolderViewText(curdir);
                    AST.LocalFileSystem.NewFolderView(curdir,  FileSystemListView.FileSystem.Shell);
                }
            }
            catch (System.Exception)
            {
            }

        }

        void RemoteNewFolder(string curdir)
        {
            AST.RemoteNewFolderView(curdir);
        }

        void TransferStatusLoad(Operations op)
        {
            AST.TransferStatus_Load(op);
        }

        void LockTheControls(bool locks)
        {
            AST.LockControls(locks);
        }

        void KillTransfer()
        {
            AST.TransferStatus_Close();
        }

        string InvRemoteTreeFolderName()
        {
            return AST.RemoteTreeFolderDialog();
        }

private delegate SimpleDialogue DlgNewFolderName();
        
        /// <summary>
        /// Runs AST.DlgNewFolderName through AST.Invoke and copies the dialogue's error and name
        /// out. A null dialogue gives an empty error and an empty name, which the caller then
        /// reports as "ok" with an empty Value.
        /// </summary>
        string InvDlgNewFolderName(ref string Error)
        {
            SimpleDialogue sD = null;
            DlgNewFolderName dlgNF = null;
            dlgNF += new DlgNewFolderName(AST.DlgNewFolderName);
            if (dlgNF != null)
            {
                sD = (SimpleDialogue)AST.Invoke(dlgNF);    
            }
            dlgNF -= new DlgNewFolderName(AST.DlgNewFolderName);
            dlgNF = null;    
            if (sD == null)
            {
                Error = "";
                return "";
            }

            Error = sD.error;
            return sD.name;    
        }
        

        void DlgMkDir()
        {
        }

        /// <summary>
        /// Matches on the last name component of pcName only, compared with each entry's Name using
        /// ordinal string equality. Returns the first match, or null when there is none.
        /// </summary>
        IBaseFolderItem FindInFolder(string pcName, IBaseFolderItems foldItems)
        {
            IBaseFolderItem item = null;
            foreach (IBaseFolderItem base01 in foldItems)
            {
                if (base01.Name == PathBuilder.GetLastName(pcName))
                {
                    item = base01;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// The checks run in order: exactly one item, the item is a bucket with an empty key, the
        /// bucket passes WritingToCalvotecBucket, and the user confirms the dialog. The first check
        /// that fails sets err and returns false.
        /// </summary>
        bool RemoteDeleteBucketCheck(ArrayList its, Error err)
        {
            // Safety Feature - delete bucket(s) - cannot undo
            if (its.Count == 0)
            {
                err.errorNo = 1;
                err.errorStr = "Select Something to Delete";
                return false;
            }
			if (its.Count != 1)
			{
                err.errorStr = "Select One Bucket Only to Delete";
                err.errorNo = 1;
                return false;
            }

            BucketAndKeyName bnk;
            try
            {
                bnk = new BucketAndKeyName((its[0] as IBaseFolderItem).Path);
                // A non-empty key means the item lies inside a bucket rather than being a bucket
                // itself.
                if (bnk.KeyName != "")
                {
                    err.errorStr = "Select a Bucket Only. ";
                    err.errorNo = 1;
                    return false;
                }
            }
            catch
            {
              	err.errorStr = "Have no knowledge of this bucket. Restart Calvotec!";
                err.errorNo = 1;
                return false;
            }

            if (!WritingToCalvotecBucket((its[0] as IBaseFolderItem).Path))
            {
                err.errorStr = "Trying to delete a non Calvotec bucket";
                err.errorNo = 1;
                return false;
            }

            DlgBucketDelete dlgBucketDelete = new DlgBucketDelete();
            dlgBucketDelete.FlatMode = OptionsSpace.Options.FlatOperation;
            dlgBucketDelete.BatchSize = OptionsSpace.Options.DeleteBatchSize;

            if (dlgBucketDelete.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                err.errorStr = "Cancelled";
                err.errorNo = 1;
                return false;
            }

            // The batch size and flat mode chosen in the dialog are saved back to Options, so they
            // apply to this delete and become the dialog's starting values next time.
            OptionsSpace.Options.DeleteBatchSize = dlgBucketDelete.BatchSize;
            OptionsSpace.Options.FlatOperation = dlgBucketDelete.FlatMode;

            // Trims cached list-folder results for "/$/" before the bucket list is read again.
            CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, "/$/");
            
            return true;
        }

        bool RemoteDeleteKeyCheck(ArrayList its, Error err)
        {
            // Safety Feature - delete key(s) - cannot undo
            if (its.Count == 0)
            {
                err.errorStr= "Select Something to Delete";
                err.errorNo = 1;
                return false;
            }


            foreach (IBaseFolderItem item in its)
            {
                BucketAndKeyName bnk = new BucketAndKeyName(item.Path);
                // An empty key, or a key of "/" whose path does not end in "//", names the bucket
                // itself, so the user is sent to the bucket delete instead.
                if ((bnk.KeyName == "/" && item.Path.EndsWith("//") == false) || bnk.KeyName == "")
                {
                    err.errorNo = 1;
                    err.errorStr= "Use Delete Bucket";
                    return false;
                }
            }
            // Only the first item's bucket is tested; every item was resolved from one parent
            // folder.
            if (!WritingToCalvotecBucket((its[0] as IBaseFolderItem).Path))
            {
                err.errorStr = "Trying to delete from a non Calvotec bucket";
                err.errorNo = 1;
                return false;
            }
            
            
            return true;
        }
	}
}
