/*
 * Runs one queued S3 or local file operation per call on a worker thread. OperationFH takes an
 * Order, checks for a stop request and dispatches on its Fop to a handler. Most handlers open a
 * fresh AWSAuthConnection for each attempt inside a while loop and finish by posting a completion
 * message to the executor's queue through the CommWithExec helpers. Failures go to
 * staticCatchTransferFile, which either returns so the loop retries, or reports the failure and
 * throws; OperationFH swallows whatever escapes. Handlers share the current order, the captured
 * request log and the move flags through fields, so the order field must be set before any handler
 * runs.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using BaseFileSystem;
using AmazonFileSystem;
using com.amazon.s3;
using ThreadMessagesSpace;
using Cache;
using Debugging;
using Util;

namespace ExecuteWorkScheduleSpace
{
    public class FileHandling : S3ExcLog
    {
        /// <summary>
        /// The order currently being executed. OperationFH assigns it, and every handler,
        /// CheckAbort and the completion helpers read it.
        /// </summary>
        private Order order;

        /// <summary>
        /// Executor that owns this handler. Its queueEW receives the completion messages, and
        /// CheckAbort polls its stop events.
        /// </summary>
        private ExecuteWorkSchedule eWS;

        public ExecuteWorkSchedule EWS
        {
            get { return eWS; }
            set { eWS = value; }
        }

        /// <summary>
        /// Passed to S3Folder.ItemsS3 so listing failures go through the same retry and reporting
        /// path as the transfer operations. The constructor binds it to this instance, so a
        /// failure is reported with this order and executor.
        /// </summary>
        public S3Folder.ExceptHandler eHandler;


        /// <summary>
        /// Source path of the last upload or download. Those two handlers also copy it into
        /// report.key.
        /// </summary>
        private string reportKey = "";

        /// <summary>
        /// Report whose key is set to the transferred path by the upload and download handlers.
        /// </summary>
        private Report report = new Report();

        /// <summary>
        /// Request log that DeleteKeyName and WriteAcls capture when a WebException occurs, so the
        /// delete handlers can pass it to CatchTransferFile. A non-web exception leaves its old
        /// value in place.
        /// </summary>
        private string LogRequest = "";

        private Bug dbg = new Bug();

        /// <summary>
        /// Four flags passed by reference to conn.Move. CopyCommon clears them once per move,
        /// before its retry loop, so values set by a failed attempt are still there for the next
        /// attempt.
        /// </summary>
        private bool[] successCompleted = new bool[4];

        /// <summary>
        /// Stores the executor and creates eHandler here, so the handler exists before any listing
        /// runs.
        /// </summary>
        public FileHandling(ExecuteWorkSchedule _eWS)
        {
            EWS = _eWS;
            eHandler = new S3Folder.ExceptHandler(CatchListing);
        }

        /// <summary>
        /// Returns true when the order must not run. Grab-items orders skip the check entirely. A
        /// null order, or one whose EventStopIndex is -1, returns true, so OperationFH does nothing
        /// and posts no message.
        /// </summary>
        private bool CheckAbort()
        {
            // mark old items as done so they will not be checked again.
            if (order != null && order.Op == Operations.OpGrabItems)
            {
                return false;
            }

            if (order == null || order.EventStopIndex == -1)
            {
                return true;
            }

            // order is not null
            if (EWS.EWSEventStopThread.WaitOne(0, true))
            {
                // thread needs to stop
                EWS.EWSEventThreadStopped[order.EventStopIndex].Set();
                // Reached after the stop event is polled with a zero timeout and this order's slot
                // in EWSEventThreadStopped is signalled. The abort is then reported as an ordinary
                // failure, which also shows a message box.
                CommWithExecError("User Requested Abort");
                return true;
            }
            return false;
        }



        // this a FOP Operations Thread Pool interface, to get around fields required by remoting.
        public void OperationFH(object stateInfo)
        {
            // Entry point for a thread pool work item. stateInfo must be an Order; otherwise the
            // cast throws and the catch below ends the call with no message posted.
            try
            {

                order = (Order)stateInfo;

                // The stop check runs before dispatch, so a stopped schedule starts no new
                // request.
                if (CheckAbort())
                {
                    return;
                }

                switch (order.Fop)
                {
                    // Each case runs one handler to completion on this thread, and the handler
                    // reports its own success or failure to the executor.
                    case FHOperations.FHLocalToRemoteFile:
                        LocalToRemoteFH();
                        break;
                    case FHOperations.FHRemoteToLocalFile:
                        RemoteToLocalFH();
                        break;
                    // A local-to-remote folder order only creates the remote folder marker. No
                    // local content is sent here.
                    case FHOperations.FHLocalToRemoteFolder:
                        RemoteMkDirFH();
                        break;

                    // Local file and folder deletes share one handler, which branches on
                    // order.BFolder.
                    case FHOperations.FHDeleteLocalFile:
                    case FHOperations.FHDeleteLocalFolder:
                        LocalDeleteFolderFileFH();
                        break;
                    case FHOperations.FHDeleteRemoteFile:
                        DeleteKeyFH();
                        break;
                    case FHOperations.FHDeleteRemoteFolder:
                        DeleteDirFH();
                        break;

                    case FHOperations.FHRemoteDeleteBucket:
                        DeleteBucketFH();
                        break;

                    case FHOperations.FHRemoteMkDir:
                    case FHOperations.FHGUIRemoteMkDir:
                        RemoteMkDirFH();
                        break;
                    case FHOperations.FHRemoteMkBck:
                        RemoteMkBckFH();
                        break;

                    case FHOperations.FHListFolder:
                        ListItemsFH();
                        break;

                    case FHOperations.FHWriteAcl:
                    case FHOperations.FHDlgWriteAcl:
                        WriteAclFH();
                        break;

                    case FHOperations.FHCopy:
                        CopyFH();
                        break;
                    case FHOperations.FHMove:
                        MoveFH();
                        break;

                    case FHOperations.FHMetdata:
                        MetadataFH();
                        break;

                    case FHOperations.FHChangeMetdata:
                    case FHOperations.FHDlgChangeMetdata:
                        ChangeMetadataFH();
                        break;

                    case FHOperations.FHGetUTC:
                        GetUTCFH();
                        break;

                    case FHOperations.FHGetLocation:
                        GetLocation();
                        break;


                    case FHOperations.FHConvertFolders:
                        ConvertDirItems();
                        break;

                    case FHOperations.FHRecoverDownloadInBits:
                        RecoverDownloadInBits();
                        break;




                    // Operations not listed return without a completion message.
                    default:
                        break;
                }
            }
            catch (Exception e1)
            {
                // Exceptions that escape a handler end here. Those thrown by
                // staticCatchTransferFile with doComm set have already been reported, so nothing
                // more is done.
                string str = e1.Message;
            }
        }

        // This Operation has completed with success
        private void CommWithExecOk()
        {
            // Marks the order successful and posts an S3OperationsCompleted message for it to the
            // executor queue.
            order.OrdTransferStatusInfoChange(true, "");

            CentralCommMsg ccm = new CentralCommMsg();
            ccm.ExecuteWorkSheetMsg(EWType.S3OperationsCompleted, order);
            eWS.queueEW.Produce(ccm);
        }

        // This Operation has completed with failure
        private void CommWithExecError(string error)
        {
            // Failure variant. The message box blocks this worker thread until the user dismisses
            // it; only then is the message, with Status false, posted to the queue.
            order.OrdTransferStatusInfoChange(false, error);

            MyMessageBox.Show("Operation Failed:" + order.Error, "Remote Operation failed", MessageBoxButtons.OK);


            CentralCommMsg ccm = new CentralCommMsg();
            ccm.ExecuteWorkSheetMsg(EWType.S3OperationsCompleted, order);
            ccm.Status = false;
            eWS.queueEW.Produce(ccm);
        }

        // This Operation has completed with failure - static for eHandler
        private static void staticCommWithExecError(string error, Order order, ExecuteWorkSchedule exec)
        {
            // Same reporting as CommWithExecError, but the order and executor are passed in, so
            // the static failure handlers can use it without an instance.
            order.OrdTransferStatusInfoChange(false, error);

            MyMessageBox.Show("Operation Failed:" + order.Error, "Remote Operation failed", MessageBoxButtons.OK);


            CentralCommMsg ccm = new CentralCommMsg();
            ccm.ExecuteWorkSheetMsg(EWType.S3OperationsCompleted, order);
            ccm.Status = false;
            exec.queueEW.Produce(ccm);
        }

        // This Operation has completed with success and an Obj to the Caller
        private void CommWithExec(Object obj)
        {
            // Success message that also carries a result in ccm.Input. ListItemsFH uses it to
            // return the listing.
            order.OrdTransferStatusInfoChange(true, "");

            CentralCommMsg ccm = new CentralCommMsg();
            ccm.ExecuteWorkSheetMsg(EWType.S3OperationsCompleted, order);
            ccm.Input = obj;
            eWS.queueEW.Produce(ccm);
        }




        private void LocalToRemoteFH()
        {
            // Upload handler. Each attempt builds and initialises a new connection, and
            // CatchTransferFile decides whether the loop repeats.
            int RepeatCount = OptionsSpace.Options.Repeats;

            AWSAuthConnection conn = null;
            reportKey = order.SrcItem.Path;
            report.key = reportKey;
            // The fallback modification time is the current time. It is replaced by the local
            // file's last write time when the file can be read; a failure to read it is ignored.
            DateTime OldModDate = System.DateTime.Now;

            try
            {
                FileInfo fiUpload = new FileInfo(order.SrcItem.Path);
                fiUpload.Refresh();
                OldModDate = fiUpload.LastWriteTimeUtc;
            }
            catch (Exception e)
            {
                string exstr = e.Message;
            }

            while (true)
            {
                try
                {
                    conn = new AWSAuthConnection(order, EWS);
                    conn.Init();
                    // Bucket and key are encoded before the request, and the local file's
                    // timestamp is sent with the upload.
                    conn.UploadFile(Ut.EncodeBucketName(order.Buck.BucketName), Ut.EncodeName(order.Buck.KeyName), order.SrcItem.Path, OldModDate, order.S3p);

                    CommWithExecOk();
                    break;
                }
                catch (Exception ex)
                {
                    // Abort/Exceptions
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Upload Fail: " + order.Buck.NameS3);
                }
            }
        }

        private void RemoteToLocalFH()
        {
            // Download handler with two paths: a segmented download for large files when the
            // option is on, and a single download that also copies the remote timestamp to the
            // local file.
            int RepeatCount = OptionsSpace.Options.Repeats;
            reportKey = order.SrcItem.Path;
            report.key = reportKey;

            DateTime ModDate = System.DateTime.Now;


            AWSAuthConnection conn = null;

            // Example: with SplitDownload on and SplitSize 1000, an item of size 2500 takes the
            // segmented path, while items of size 500 or exactly 1000 take the single path.
            if (OptionsSpace.Options.SplitDownload && order.SrcItem.Size > OptionsSpace.Options.SplitSize)
            {
                // The segmented path starts with a retry count of 1 instead of the configured
                // Repeats.
                RepeatCount = 1;
                while (true)
                {
                    try
                    {
                        conn = new AWSAuthConnection(order, EWS);
                        conn.Init();
                        // This call passes false as the last argument. RecoverDownloadInBits calls
                        // the same method with true and empty names.
                        conn.DownloadFileInBits(Ut.EncodeBucketName(order.Buck.BucketName), order.Buck.KeyName, order.LocalFileName, order.SrcItem.Size, false);

                        CommWithExecOk();
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Abort/Exceptions
                        CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Download in segments Fail: " + order.Buck.NameS3);
                    }
                }
            }
            else
            {
                while (true)
                {
                    try
                    {
                        conn = new AWSAuthConnection(order, EWS);
                        conn.Init();
                        // DownloadFile returns the remote modification time through ModDate, and
                        // the step below applies it to the local file.
                        conn.DownloadFile(Ut.EncodeBucketName(order.Buck.BucketName), Ut.EncodeName(order.Buck.KeyName), order.LocalFileName, ref ModDate);

                        // set the Modify Date
                        FileInfo fi;
                        try
                        {
                            fi = new FileInfo(order.LocalFileName);
                            fi.Refresh();

                            // The local copy gets the remote modification time so later
                            // comparisons between local and remote dates match. A failure here
                            // becomes a CalvotecException, which is never retried.
                            fi.LastWriteTimeUtc = ModDate;
                        }
                        catch (Exception e)
                        {
                            throw new CalvotecException(5, e.Message);
                        }

                        CommWithExecOk();

                        break;
                    }
                    catch (Exception ex)
                    {
                        // Abort/Exceptions
                        CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Download Fail: " + order.Buck.NameS3);
                    }
                }
            }
        }

        public void RemoteMkDirFH()
        {
            // Creates a remote folder by uploading an empty marker object. Dummy mkdir orders are
            // reported successful at once, without any request.
            OrdRemoteMkDir ordremo = order as OrdRemoteMkDir;
            if (ordremo != null && ordremo.dummyOperation)
            {
                CommWithExecOk();
                return;
            }
        
            int RepeatCount = OptionsSpace.Options.Repeats;

            DateTime ModDate = System.DateTime.Now;
            // The marker carries the source item's UTC modification time when there is a source
            // item; otherwise it carries the current time.
            if (order.SrcItem != null)
            {
                try
                {
                    ModDate = order.SrcItem.ModifyDateUtc;
                }
                catch (Exception e)
                {
                    string exstr = e.Message;
                }
            }

            S3Properties S3p = order.S3p;

            AWSAuthConnection conn = null;

            while (true)
            {
                try
                {
                    // The marker name is the order's NameS3 with Ut.FileAsDirectory appended,
                    // split again into bucket and key.
                    BucketAndKeyName buck = new BucketAndKeyName(order.Buck.NameS3 + Ut.FileAsDirectory);

                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    // Passing null as the local file means no file content is read. The connection
                    // here is created without the order.
                    conn.UploadFile(Ut.EncodeBucketName(buck.BucketName), Ut.EncodeName(buck.KeyName), null, ModDate, S3p);

                    CommWithExecOk();
                    break;
                }
                catch (Exception ex)
                {
                    // Abort/Exceptions
                    string pAct = "Remote MkDir Failed: " + order.Buck.NameS3 + " - ";
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, pAct);
                }
            }
        }

        public void RemoteMkBckFH()
        {
            // Creates a bucket after checking its name against the buckets listed at the root /$/
            // and against external bucket names, then records it in Ut.DBBucketInfo.
            string pAct = "Create Bucket Failure: " + order.Buck.NameS3 + " - ";
            int RepeatCount = OptionsSpace.Options.Repeats;

            DateTime ModDate = Ut.MyMinValue();

            S3Properties S3p = order.S3p;

            AWSAuthConnection conn = null;
            string Bucket = order.Buck.BucketName;
            string key = "/$/";
            BucketAndKeyName buck = new BucketAndKeyName(key);
            
            while (true)
            {
                try
                {
                    // The retry count is reset to 1 at the start of every attempt.
                    RepeatCount = 1;

                    // The existing-name check compares the name as entered, before any XS prefix
                    // is added below.
                    S3Folder rootFolder = new S3Folder(new BucketAndKeyName("/$/"));
                    IBaseFolderItems its = rootFolder.Items();
                    foreach (IBaseFolderItem it in its)
                    {
                        if (it.Name == Bucket)
                        {
                            MessageBox.Show("The Bucket Name Already Exists", "Fail To Create Bucket", MessageBoxButtons.OK);

                            CommWithExecError(pAct);
                            // The order fails with the bare preamble after a blocking message box,
                            // and no create request is sent.
                            return;
                        }
                        if (Ut.IsExternalBucket(Bucket) == true)
                        {
                            MessageBox.Show("The Bucket Name Same As An External Bucket", "Fail To Create Bucket", MessageBoxButtons.OK);

                            CommWithExecError(pAct);
                            return;
                        }
                    }

                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    SortedList httpHeaders = null;
                    // A canned ACL other than none is sent as the x-amz-acl header; with none, no
                    // headers are sent.
                    if (S3p.Canned != "none")
                    {
                        httpHeaders = new SortedList();
                        httpHeaders.Add("x-amz-acl", S3p.Canned);
                    }

                    if (S3p.Mode == AmazonFileSystem.S3Type.XS)
                    {
                        // generate a UniqueName per account for XS buckets
                        Bucket = Ut.Md5Hash(OptionsSpace.Options.AwsAccessKeyId) + "-" + Bucket;
                    }

                    // In XS mode, Bucket now starts with the MD5 of the access key id and a dash.
                    // That prefixed name is both created and registered below.
                    Response response = conn.createBucket(Ut.EncodeBucketName(Bucket), S3p.Location, httpHeaders);

                    // A non-OK status that comes back without an exception is reported as a
                    // failure with the status description and is not retried.
                    if (response.Status != HttpStatusCode.OK)
                    {
                        HttpStatusCode stsCode = response.Status;
                        string statusDescr = response.StatusDescription;

                        response.RespConnectionClose();
                        CommWithExecError(pAct + statusDescr);
                        break;
                    }

                    response.RespConnectionClose();

                    // Only a successful create registers the bucket in Ut.DBBucketInfo with status
                    // DBOk, under the possibly prefixed name.
                    DBBucketClass dbb = new DBBucketClass(Bucket);
                    dbb.DBStatus = DBBucketClass.DBOk;
                    Ut.DBBucketInfo.Add(Bucket, dbb);

                    CommWithExecOk();
                    break;
                }
                catch (System.Net.WebException exW)
                {
                    HttpWebResponse errResp = exW.Response as HttpWebResponse;
                    // HTTP 409 means the name is already taken elsewhere in S3. The user is told,
                    // and the order fails without a retry.
                    if (errResp != null && errResp.StatusCode == HttpStatusCode.Conflict)
                    {
                        MessageBox.Show("Conflict Error: Bucket Name must be Unique across the whole of Amazon S3, not just your Buckets", "Amazon S3 Conflict Error", MessageBoxButtons.OK);

                        CommWithExecError(pAct);
                        break;
                    }
                    // conn is still null when the root listing failed.
                    CatchTransferFile(exW, ref RepeatCount, conn == null ? "" : conn.LogRequest, pAct);
                    continue;
                }
                catch (Exception ex)
                {
                    // continue repeats the attempt when CatchTransferFile returns. When no retry
                    // is allowed, CatchTransferFile throws instead.
                    CatchTransferFile(ex, ref RepeatCount, conn == null ? "" : conn.LogRequest, pAct);
                    continue;
                }
            }
        }

        public void DeleteDirFH()
        {
            // Deletes a remote folder by deleting its marker object, and also the old-style marker
            // when that option is on. Both deletes share one attempt, so a failure on the second
            // repeats the first on retry.
            int RepeatCount = OptionsSpace.Options.Repeats;
            string key = order.SrcItem.Path;
            while (true)
            {
                try
                {
                    DeleteKeyName(key + Ut.FileAsDirectory);
                    if (OptionsSpace.Options.DeleteOldStyleFolderMkr)
                    {
                        DeleteKeyName(key + Ut.OldFileAsDirectory);
                    }
                    CommWithExecOk();

                    break;
                }
                catch (Exception ex)
                {
                    string pAct = "Delete Dir: " + key + " - ";
                    CatchTransferFile(ex, ref RepeatCount, LogRequest, pAct);
                }
            }
        }

        public void DeleteKeyFH()
        {
            // Deletes the single object named by the source path, retrying through
            // CatchTransferFile.
            int RepeatCount = OptionsSpace.Options.Repeats;
            while (true)
            {
                try
                {
                    DeleteKeyName(order.SrcItem.Path);

                    CommWithExecOk();
                    break;
                }
                catch (Exception ex)
                {
                    string pAct = "Delete Key: " + order.SrcItem.Path + " - ";
                    CatchTransferFile(ex, ref RepeatCount, LogRequest, pAct);
                }
            }
        }


        public void DeleteKeyName(string S3FileName)
        {
            // Splits the full path into bucket and key, deletes that key and closes the response.
            // A WebException is rethrown after its request log is stored in the LogRequest field,
            // which is how the delete handlers get it. Other exceptions pass through unchanged.
            AWSAuthConnection conn = null;

            BucketAndKeyName buck = new BucketAndKeyName(S3FileName);
            try
            {
                conn = new AWSAuthConnection(EWS);
                conn.Init();
                conn.delete(Ut.EncodeBucketName(buck.BucketName), Ut.EncodeName(buck.KeyName), null).RespConnectionClose();
            }
            catch (WebException eWeb)
            {
                LogRequest = conn.LogRequest;
                throw eWeb;
            }
        }

        private void WriteAclFH()
        {
            // Applies the access control list from the options. Folders with a non-empty key are
            // skipped, and a null list also skips the request; both cases still report success.
            string pAct = "Failed to set ACL for " + order.Buck.NameS3;
            int RepeatCount = OptionsSpace.Options.Repeats;

            // Only actual buckets and objects can have ACLs, not our psuedo folders
            try
            {
                if (order.BFolder == false || order.Buck.KeyName == "")
                {
                    if (OptionsSpace.Options.OptAccessControlList != null)
                    {
                        string strOutput;
                        WriteAcls(order.Buck.BucketName, order.Buck.KeyName, OptionsSpace.Options.OptAccessControlList, out strOutput);
                    }
                }

                CommWithExecOk();
            }
            catch (Exception ex)
            {
                // There is no loop here. When CatchTransferFile judges the error retryable it
                // returns, and the two lines below then report the failure. Otherwise it has
                // already reported the failure and thrown.
                CatchTransferFile(ex, ref RepeatCount, "", pAct);

                OptionsSpace.Options.Answer = pAct;

                CommWithExecError(pAct);
            }
        }

        public void WriteAcls(string bucketName, string key, AccessControlList accessControlList, out string strOutput)
        {
            // Sends an ACL in one of two forms. When CanBtn is false, an XML AccessControlPolicy
            // body is built and also returned in strOutput. When CanBtn is true, only the
            // x-amz-acl header is sent and strOutput stays empty.
            SortedList httpHeaders = new SortedList();

            StringBuilder sbxml = new StringBuilder();
            strOutput = "";

            // Either httpHeaders or XML for message body
            if (accessControlList.CanBtn == false)
            {
                accessControlList.startAccessControlPolicy(sbxml);

                // The message body comes in this order
                if (accessControlList.Owner != null && accessControlList.Owner.Id != null && accessControlList.Owner.DisplayName != null)
                {
                    // The Owner element is written only when the owner, its ID and its DisplayName
                    // are all set.
                    this.xmlStart(sbxml, "Owner");
                    this.xmlStart(sbxml, "ID");
                    sbxml.Append(accessControlList.Owner.Id);
                    this.xmlEnd(sbxml, "ID");

                    this.xmlStart(sbxml, "DisplayName");
                    sbxml.Append(accessControlList.Owner.DisplayName);
                    this.xmlEnd(sbxml, "DisplayName");

                    this.xmlEnd(sbxml, "Owner");
                }

                this.xmlStart(sbxml, "AccessControlList");
                // One Grant element is written per ACL entry, in the order of the ACLs
                // collection's values.
                foreach (ACL acl in accessControlList.ACLs.Values)
                {
                    WriteAnAcl(acl, sbxml);
                }

                this.xmlEnd(sbxml, "AccessControlList");
                this.xmlEnd(sbxml, "AccessControlPolicy");

                strOutput = sbxml.ToString();
            }
            else
            {
                // With a canned value of none, the header list stays empty and putACL receives an
                // empty list.
                if (accessControlList.Canned != "none")
                    httpHeaders.Add("x-amz-acl", accessControlList.Canned);
            }

            {
                AWSAuthConnection conn = null;
                try
                {
                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    // Body and headers exclude each other: the XML goes only with CanBtn false,
                    // and the headers only with CanBtn true.
                    conn.putACL(Ut.EncodeBucketName(bucketName), Ut.EncodeName(key), accessControlList.CanBtn ? "" : sbxml.ToString(), accessControlList.CanBtn ? httpHeaders : null);
                }

                catch (WebException eWeb)
                {
                    // As in DeleteKeyName, the request log is kept in LogRequest before the
                    // WebException is rethrown.
                    LogRequest = conn.LogRequest;
                    throw eWeb;
                }
                catch
                {
                    throw;
                }
            }
        }

        private StringBuilder WriteAnAcl(ACL acl, StringBuilder sbxml)
        {
            // Appends one Grant: the Grantee element opened by startGrantee with the entry's xsi
            // type, then the identity fields for its grantee type, then the Permission. A grantee
            // type outside the three cases leaves the Grantee element empty.
            xmlStart(sbxml, "Grant");

            acl.startGrantee(sbxml, acl.UriXsiType);
            switch (acl.GranteeType)
            {
                case ACL.TypeGrantee.FullID:
                    // A full-ID grantee writes ID and DisplayName only when the owner and id are
                    // set; otherwise the Grantee element stays empty.
                    if (acl.Owner != null && acl.Id != null && acl.Id != null)
                    {
                        this.xmlStart(sbxml, "ID");
                        sbxml.Append(acl.Id);
                        this.xmlEnd(sbxml, "ID");

                        this.xmlStart(sbxml, "DisplayName");
                        sbxml.Append(acl.DisplayName);
                        this.xmlEnd(sbxml, "DisplayName");
                    }
                    break;
                case ACL.TypeGrantee.Group:
                    xmlStart(sbxml, "URI");
                    sbxml.Append(acl.Uri);
                    xmlEnd(sbxml, "URI");
                    break;

                case ACL.TypeGrantee.EMail:
                    xmlStart(sbxml, "EmailAddress");
                    sbxml.Append(acl.Email);
                    xmlEnd(sbxml, "EmailAddress");
                    break;
            }
            xmlEnd(sbxml, "Grantee");

            xmlStart(sbxml, "Permission");
            sbxml.Append(acl.Permission);
            xmlEnd(sbxml, "Permission");

            xmlEnd(sbxml, "Grant");

            return sbxml;
        }

        /// <summary>
        /// Tag helpers that append the opening or closing form of the tag and return the same
        /// builder, so calls can be chained.
        /// </summary>
        private StringBuilder xmlStart(StringBuilder sb, string tag)
        {
            sb.Append("<").Append(tag).Append(">");
            return sb;
        }
        private StringBuilder xmlEnd(StringBuilder sb, string tag)
        {
            sb.Append("</").Append(tag).Append(">");
            return sb;
        }

        public void ListItemsFH()
        {
            try
            {
                {
                    // The listing goes back to the caller in the completion message. A listing
                    // exception is swallowed below, and no completion message is posted from this
                    // method.
                    IBaseFolderItems itms = Items();
                    CommWithExec(itms);
                }
            }
            catch (Exception ex1)
            {
                string msg = ex1.Message;
            }
        }

        private void CopyFH()
        {
            // Copy is mode 0 of CopyCommon.
            CopyCommon(0);
        }

        private void MoveFH()
        {
            // Move is mode 1. If CopyCommon throws, the source cache is not trimmed.
            CopyCommon(1);

            // trim source folder cache
            BucketAndKeyName srcBuck = new BucketAndKeyName("/$/" + order.SourceCopy.BucketName + "/" + order.SourceCopy.KeyName);
            // After a move, the cache for the source's parent folder is trimmed. CopyCommon has
            // already trimmed the destination's parent.
            CacheItems.TrimCacheByOp(order.Fop, srcBuck.Parent);
        }

        private void ChangeMetadataFH()
        {
            // Rewrites an object's metadata. It reads the current metadata, builds the new set
            // from the requested removals, additions and changes, and writes it back with retries.
            // The Answer option ends as OK or as the failure text.
            OrdChangeMetaData Ords = order as OrdChangeMetaData;
            if (Ords == null)
            {
                CommWithExecError("Change Metadata Order is not an OrdMetaData");
                return;
            }

            // Names ending in / are reported successful without any request.
            if (order.Buck.NameS3.EndsWith("/"))
            {
                // skip for directory (currently select only currently root buckets)
                CommWithExecOk();
                return;
            }

            SortedList<string, string> metaAdd = Ords.add;
            SortedList<string, string> metaRem = Ords.rem;
            SortedList<string, string> metaChg = Ords.chg;

            // Add addional remove items
            foreach (string rem in Ords.remStd.Keys)
            {
                // The standard removals are merged into the order's own rem list, which is changed
                // in place. An entry already there keeps its own value.
                if (!metaRem.ContainsKey(rem))
                    metaRem.Add(rem, Ords.remStd[rem]);
            }

            SortedList<string, string> provMetadata = new SortedList<string, string>();

            {
                SortedList<string, string> newMetaData = new SortedList<string, string>();

                {
                    SortedList currMetaData;
                    try
                    {
                        // Metadata() retries on its own. When it finally throws, this catch sets
                        // Answer and reports the failure once more before returning.
                        currMetaData = Metadata();
                        foreach (string meta in currMetaData.Keys)
                        {
                            provMetadata.Add(meta, (string)currMetaData[meta]);
                        }
                    }
                    catch
                    {
                        OptionsSpace.Options.Answer = "Reading Metadata Failed";
                        CommWithExecError("Reading Metadata Failed");
                        return;
                    }

                    {
                        // add all "delete" metadata
                        List<string> workingMetadata = new List<string>();
                        foreach (string meta in metaChg.Keys)
                        {
                            workingMetadata.Add(meta);
                        }
                        // The order of the steps matters. First the requested deletions (those
                        // not also changed) are gathered, then the current metadata without them
                        // and without the additions is kept, then the additions are added, and
                        // changed values are applied last so they override the current ones.
                        Ut.Intersect(workingMetadata, metaRem, newMetaData);

                        // add all updated metadata
                        workingMetadata.Clear();
                        foreach (string meta in newMetaData.Keys)
                        {
                            workingMetadata.Add(meta);
                        }
                        // The keep list is the keys already in newMetaData plus the keys to add,
                        // with no duplicates.
                        foreach (string meta in metaAdd.Keys)
                        {
                            if (!workingMetadata.Contains(meta))
                                workingMetadata.Add(meta);
                        }
                        Ut.Intersect(workingMetadata, provMetadata, newMetaData);

                        // Metadata wanted
                        foreach (string meta in metaAdd.Keys)
                        {
                            // if not in provMetadata, not in deleted, not in changed then add it.

                            if (!newMetaData.ContainsKey(meta))
                                newMetaData.Add(meta, metaAdd[meta]);
                        }
                        // Changes only overwrite keys already present, so a changed key missing
                        // from the result is dropped. Example: with newMetaData {a:1}, add {b:2}
                        // and chg {a:3, c:4}, the add loop gives {a:1, b:2} and this loop gives
                        // {a:3, b:2}.
                        foreach (string meta in metaChg.Keys)
                        {
                            if (newMetaData.ContainsKey(meta))
                                newMetaData[meta] = metaChg[meta];
                        }


                        // Change the metadata on S3
                        {
                            int RepeatCount = OptionsSpace.Options.Repeats;

                            AWSAuthConnection conn = null;
                            while (true)
                            {
                                try
                                {
                                    conn = new AWSAuthConnection(EWS);
                                    conn.Init();
                                    // The whole new set is sent, together with the source item, in
                                    // one request per attempt.
                                    conn.ChangeMetaData(Ut.EncodeBucketName(order.Buck.BucketName), Ut.EncodeName(order.Buck.KeyName), newMetaData, order.SrcItem);

                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // Answer holds the latest failure text. It becomes OK only if
                                    // a later attempt succeeds; if CatchTransferFile throws, the
                                    // failure text remains.
                                    OptionsSpace.Options.Answer = "Change Metadata Fail: " + ex.Message;
                                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Change Metadata Fail: " + order.Buck.NameS3);
                                }
                            }

                            OptionsSpace.Options.Answer = "OK";
                            CommWithExecOk();
                        }
                    }
                }
            }
        }

        private void MetadataFH()
        {
            // Reads the object's metadata and adds each entry to order.Meta before reporting
            // success, so the caller reads the values from the order.
            SortedList slMeta = Metadata();
            foreach (string key in slMeta.Keys)
            {
                order.Meta.Add(key, (string)slMeta[key]);
            }

            CommWithExecOk();
        }

        private SortedList Metadata()
        {
            // Returns the metadata of the order's bucket and key, opening a new connection per
            // attempt. The loop ends only by returning or by CatchTransferFile throwing.
            int RepeatCount = OptionsSpace.Options.Repeats;

            AWSAuthConnection conn = null;
            while (true)
            {
                try
                {
                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    return conn.GetMetadata(Ut.EncodeBucketName(order.Buck.BucketName), Ut.EncodeName(order.Buck.KeyName));
                }
                catch (Exception ex)
                {
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Metadata Fail: " + order.Buck.NameS3);
                }
            }
        }

        private void CopyCommon(int type)
        {
            // Server-side copy (type 0) or move (type 1) from order.SourceCopy to order.Buck. A
            // 404 on a folder source does not fail the order: it leads to creating the destination
            // folder marker instead.
            string pAct = "Failure in Copying : " + order.Buck.NameS3;
            int RepeatCount = OptionsSpace.Options.Repeats;

            string oldBucket = order.SourceCopy.BucketName;
            string oldKey = order.SourceCopy.KeyName;
            string newBucket = order.Buck.BucketName;
            string newKey = order.Buck.KeyName;

            // Move flags are cleared once per call, not per attempt, so conn.Move sees any flags
            // left by an earlier failed attempt.
            if (type == 1)
                for (int i = 0; i < successCompleted.Length; i++)
                    successCompleted[i] = false;
            

            // The source's folder flag decides whether a 404 takes the folder path.
            bool srcisFolder = order.SrcItem.IsFolder;
            bool folderNotFound = false;
            try
            {
                AWSAuthConnection conn = null;
                while (true)
                {
                    try
                    {
                        conn = new AWSAuthConnection(EWS);
                        conn.Init();

                        switch (type)
                        {
                            case 0:
                                conn.Copy(Ut.EncodeBucketName(oldBucket), Ut.EncodeName(oldKey), Ut.EncodeBucketName(newBucket), Ut.EncodeName(newKey), null, order.SrcItem);
                                
                                // The cache for the destination's parent folder is trimmed by
                                // operation type.
                                BucketAndKeyName destBuck = new BucketAndKeyName("/$/" + newBucket + "/" + newKey);

                                CacheItems.TrimCacheByOp(order.Fop, destBuck.Parent);

                                CommWithExecOk();
                                return;
                            case 1:

                                conn.Move(Ut.EncodeBucketName(oldBucket), Ut.EncodeName(oldKey), Ut.EncodeBucketName(newBucket), Ut.EncodeName(newKey), null, ref successCompleted, order.SrcItem);

                                // Although it is named srcBuck, this value is built from the
                                // destination bucket and key, so the destination's parent is
                                // trimmed here. MoveFH trims the source's parent afterwards.
                                BucketAndKeyName srcBuck = new BucketAndKeyName("/$/" + newBucket + "/" + newKey);

                                CacheItems.TrimCacheByOp(order.Fop, srcBuck.Parent);

                                CommWithExecOk();
                                return;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only an HTTP 404 on a folder source is handled apart. Everything else
                        // goes to the shared handler below.
                        WebException eWeb = ex as WebException;
                        if (eWeb != null && eWeb.Response != null)
                        {
                            HttpWebResponse eResp = eWeb.Response as HttpWebResponse;
                            if (eResp != null)
                            {
                                if (eResp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    if (srcisFolder)
                                    {
                                        // was operating on a folder - attempt to make a folder
                                        folderNotFound = true;
                                        throw;
                                    }
                                }
                            }
                        }

                        // A missing folder was rethrown above, unreported, for the mkdir workaround;
                        // any other failure is reported here.
                        staticCatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Copy Fail: " + order.Buck.NameS3, true, order, EWS);
                    }
                }
            }
            catch
            {
                // Every failure but a missing folder is rethrown (it was reported). Only a missing
                // folder continues to RemoteMkDirFH.
                if (!folderNotFound)
                    throw;
            }

            {
                // "Move Folder" : does not exist, try the workaround

                RemoteMkDirFH();
            }
        }


        public IBaseFolderItems Items()
        {
            // Lists the order's folder. Failures are routed through eHandler, which is
            // CatchListing.
            return S3Folder.ItemsS3(order.Buck, eHandler);
        }

        public void ConvertDirItems()
        {
            // Converts a bucket away from old-style folder markers. It lists all keys grouped by
            // the old marker, deletes the grouped prefixes and a bare / key, and creates a
            // new-style marker for each parent. The root / returns at once with no completion
            // message.
            if (order.Buck.NameS3 == "/")
                return;

            List<string> DelList = new List<string>();

            // first collect a list

            // to handle conversion from version 3 to version 4
            string tpFileAsDirectory = Ut.OldFileAsDirectory;

            // Listing parameters: no prefix, a marker that advances page by page, and the old
            // marker string as delimiter.
            string headerCheck = "";
            string after = "";
            int MaxFiles = 0;

            bool topOne = false;
            int RepeatCount = OptionsSpace.Options.Repeats;

            AWSAuthConnection conn = null;
            ListBucketResponse resp = null;
            while (true)
            {
                try
                {
                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    // Each page is requested on a new connection, and a failed page is retried
                    // from the same marker.
                    resp = conn.listBucket(Ut.EncodeBucketName(order.Buck.BucketName), Ut.EncodeName(headerCheck), Ut.EncodeName(after), MaxFiles, Ut.EncodeName(tpFileAsDirectory), null);
                }
                catch (Exception ex)
                {
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "List Directory Fail: " + order.Buck.NameS3);

                    continue;
                }

                // Check for common prefixes because of path character "*/"
                //  for example */2   and */a/2  have common prefix of */a

                if (resp.CommonPrefixEntries != null)
                {
                    foreach (CommonPrefixEntry p in resp.CommonPrefixEntries)
                    {
                        DelList.Add(p.Prefix);
                    }
                }

                // A bare / key is added to the delete list at most once. Once it is found, later
                // pages are not scanned for it.
                if (!topOne)
                {
                    if (resp.Entries.Count > 0)
                    {
                        foreach (ListEntry e in resp.Entries)
                        {
                            // if the request had the header then only one entry
                            if (e.Key == "/")
                            {
                                DelList.Add("/");
                                topOne = true;
                            }
                        }
                    }
                }
                // Ut.NextMarker moves after to the start of the next page. The loop stops when a
                // response is not truncated.
                Ut.NextMarker(resp, ref after);

                resp.RespConnectionClose();
                if (!resp.IsTruncated)
                    break;
            }

            if (DelList.Count > 0)
            {
                // delete the keyName of the common prefix and add keyName's parents

                foreach (string keyName in DelList)
                {
                    // Each key gets a fresh retry count. The request log passed on failure is the
                    // listing connection's, because DeleteKeyName uses its own connection.
                    RepeatCount = OptionsSpace.Options.Repeats;
                    while (true)
                    {
                        try
                        {
                            string del1 = "/$/" + order.Buck.BucketName + "/" + keyName;
                            DeleteKeyName(del1);

                            break;
                        }
                        catch (Exception ex)
                        {
                            CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "List Directory Fail: " + order.Buck.NameS3);
                        }
                    }
                    // For a deleted prefix, a new marker is created at its parent, as computed by
                    // PathBuilder.ParentOfFile. The bare / key gets no marker.
                    if (keyName != "/")
                    {
                        string parentName = PathBuilder.ParentOfFile(keyName);
                        string Folder1 = "/$/" + order.Buck.BucketName + "/" + parentName;
                        RemoteMkDirConvert(Folder1, null);
                    }
                }
                // The message box blocks until it is closed, before success is posted.
                MyMessageBox.Show("Bucket Conversion Complete.", "Process Finished", System.Windows.Forms.MessageBoxButtons.OK);
            }
            else
            {
                MyMessageBox.Show("No Bucket Conversion was required.", "Process Finished", System.Windows.Forms.MessageBoxButtons.OK);
            }

            // Success is posted in both the converted and the nothing-to-do case.
            CommWithExecOk();
        }

        public void RemoteMkDirConvert(string full, S3Properties S3p)
        {
            try
            {
                // Creates a folder marker at a full /$/ path with the minimum modification time.
                // It allows ten times the configured repeats, for example 30 when Repeats is 3. It
                // swallows the final exception, so one failed marker does not stop a conversion,
                // although CatchTransferFile has still reported it.
                int RepeatCount = OptionsSpace.Options.Repeats * 10;

                DateTime ModDate = Ut.MyMinValue();

                AWSAuthConnection conn = null;
                while (true)
                {
                    try
                    {
                        BucketAndKeyName buck = new BucketAndKeyName(full);

                        conn = new AWSAuthConnection(EWS);
                        conn.Init();
                        conn.UploadFile(Ut.EncodeBucketName(buck.BucketName), Ut.EncodeName(buck.KeyName), null, ModDate, S3p);

                        break;
                    }
                    catch (Exception ex)
                    {
                        string pAct = "Remote MkDir Failed: " + full + " - ";
                        CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, pAct);
                    }
                }
            }
            catch (Exception ex)
            {
                string exstr = ex.Message;
            }
        }

        public void GetUTCFH()
        {
            // Fetches an item's remote modification time and writes it into the source item as
            // both UTC and local time. A bucket root is reported successful without a request.
            int RepeatCount = OptionsSpace.Options.Repeats;

            IBaseFolderItem i = order.SrcItem;

            if (order.BFolder && String.IsNullOrEmpty(order.Buck.KeyName))
            {
                CommWithExecOk();
                return;
            }

            AWSAuthConnection conn = null;
            while (true)
            {
                try
                {
                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    // Unlike most calls in this class, the bucket name is passed as is and the key
                    // is decoded, not encoded.
                    DateTime dt = conn.GetMetadataDate(order.Buck.BucketName, Ut.DecodeName(order.Buck.KeyName));

                    i.ModifyDateUtc = dt;
                    i.ModifyDate = dt.ToLocalTime();

                    CommWithExecOk();
                    break;
                }
                catch (Exception ex)
                {
                    WebException ez = ex as WebException;
                    if (ez != null)
                    {
                        HttpWebResponse ehh = ez.Response as HttpWebResponse;
                        if (ehh != null)
                        {
                            if (order.BFolder && ehh.StatusCode == HttpStatusCode.NotFound)
                            {
                                // One off situation to convert folders from
                                //  describing the objects in the folder (with *) to having an actual folder object.
                                // Caused by listing all objects in buckets and just striping starting pattern.

                                string folder = PathBuilder.FormFolder(PathBuilder.FormFolder("/$/", order.Buck.BucketName), order.Buck.KeyName);
                                // The marker path is /$/, the bucket and the key, joined by
                                // PathBuilder.FormFolder. The order then succeeds instead of
                                // failing.
                                RemoteMkDirConvert(folder, null);

                                CommWithExecOk();
                                break;
                            }
                        }
                    }
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "GetUTC error");
                }
            }
        }

        public void GetLocation()
        {
            // Finds and caches the region name of the bucket named by DestFolder. When the bucket
            // lookup throws, the exception is ignored and all of this is skipped. Success is
            // reported in every case that does not throw.
            string DestFolder = order.DestFolder;
            string name = "";

            BucketClass bucketClass = null;

            try
            {
                bucketClass = Ut.BucketInfo[DestFolder];
            }
            catch
            {
            }

            if (bucketClass != null)
            {
                // Check to see if this information is already stored and Bucket name spelling matches the Location information
                name = Ut.GetLocationCache(DestFolder);

                // A cached location is reused as is. Without one, a name that differs from the
                // bucket's original name, or that contains capitals, is taken as US without a
                // request; for example, MyBucket lower-cases to mybucket, so it gets US. Only an
                // all-lowercase name that matches its original is queried.
                if (String.IsNullOrEmpty(name))
                {
                    // there is no Location
                    // no location cache -> packet contingent their are aliases in S3 bucket names
                    // capital letters vs lower case, so compare

                    if (DestFolder != bucketClass.OriginalName)
                    {
                        // Change in case means US
                        name = "US";
                    }
                    else
                    {
                        // The filter may have replaced characters, that Amazon allows as bucket names (lower case only for European Buckets)
                        if (DestFolder != DestFolder.ToLower())
                        {
                            // Change in case means US
                            name = "US";
                        }
                        else
                        {
                            int RepeatCount = OptionsSpace.Options.Repeats;

                            AWSAuthConnection conn = null;
                            while (true)
                            {
                                try
                                {
                                    conn = new AWSAuthConnection(EWS);
                                    conn.Init();
                                    // The location comes from a location request on a new
                                    // connection per attempt, and the bucket name is sent
                                    // unencoded.
                                    LocationResponse resp = conn.locationBucket(DestFolder, null);

                                    name = resp.Location;

                                    resp.RespConnectionClose();

                                    break;
                                }
                                catch (Exception ex)
                                {
                                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Get Location Failure");
                                }
                            }
                        }
                    }
                }
                // The resolved name is stored on the bucket entry, then in the location cache.
                bucketClass.LocationName = name;

                // Always set Cache - Why? because if previously deleted from the Dictionary 
                //  it will rebuild from cache (with location)
                //  Also if it fails for any reason... 
                //  try to keep the current location to prevent cascading failures.
                Ut.SetLocationCache(DestFolder, name);
            }
            CommWithExecOk();
        }

        public void DeleteBucketFH()
        {
            // Bucket deletion is attempted once. The bucket is forgotten and the location cache
            // cleared, because the cached regions may include the deleted bucket.
            int RepeatCount = 1;

            AWSAuthConnection conn = null;
            while (true)
            {
                try
                {
                    conn = new AWSAuthConnection(EWS);
                    conn.Init();
                    conn.deleteBucket(Ut.EncodeBucketName(order.Buck.BucketName), null).RespConnectionClose();

                    lock (Ut.BucketInfo)
                        Ut.BucketInfo.Remove(order.Buck.BucketName);
                    Ut.ClearLocationCache();
                    CommWithExecOk();
                }
                catch (Exception ex)
                {
                    CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Delete Buckets Fail: " + order.Buck.BucketName);

                    continue;
                }
                // Reached only after success. A failed attempt either continues or leaves through
                // the exception that CatchTransferFile throws.
                break;
            }
        }

        public void LocalDeleteFolderFileFH()
        {
            try
            {
                // Deletes a local file or folder once, with no retries. Folders are deleted
                // non-recursively, so a folder that still has contents makes Directory.Delete
                // throw, and the order fails with that message.
                Boolean recurse = false;
                string fName = order.SrcItem.Path;
                if (order.BFolder)
                {
                    System.IO.Directory.Delete(fName, recurse);
                }
                else
                {
                    System.IO.File.Delete(fName);
                }
                CommWithExecOk();
            }
            catch (Exception e10)
            {
                string exMsg = e10.Message;
                CommWithExecError(e10.Message);
            }
        }

        public void RecoverDownloadInBits()
        {
            // Resumes a segmented download. It passes empty names, size 0 and true, unlike the
            // segmented path in RemoteToLocalFH.
            int RepeatCount = OptionsSpace.Options.Repeats;

            AWSAuthConnection conn = null;
            try
            {
                while (true)
                {
                    try
                    {
                        conn = new AWSAuthConnection(EWS);
                        conn.Init();
                        conn.DownloadFileInBits("", "", "", 0, true);

                        CommWithExecOk();

                        break;
                    }
                    catch (WebException eW)
                    {
                        // Web failures here go to HandleRepeatExceptions along with the exception
                        // itself. If it returns, the loop tries again.
                        HandleRepeatExceptions(eW, ref RepeatCount);
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything else that leaves the loop gets one pass through CatchTransferFile.
                // There is no loop around it, so a retryable return ends the method with no
                // completion message.
                CatchTransferFile(ex, ref RepeatCount, conn.LogRequest, "Recover Download in bits Fail: ");
            }
        }

        private void CatchTransferFile(Exception ex, ref int RepeatCount, string LogRequest, string preamble)
        {
            // Instance shortcut that reports with the current order and executor, always with
            // doComm true.
            staticCatchTransferFile(ex, ref RepeatCount, LogRequest, preamble, true, order, EWS);
        }

        // eHandler: ItemsS3 knows only the request log, so this adds the listing's order and executor.
        private void CatchListing(Exception ex, ref int RepeatCount, EHandlerParams ehp, ExecuteWorkSchedule ews)
        {
            ehp.order = order;
            staticCatchTransferFile(ex, ref RepeatCount, ehp, EWS);
        }

        /// <summary>
        /// A listing's failure, with the order and executor that CatchListing hands in.
        /// </summary>
        private static void staticCatchTransferFile(Exception ex, ref int RepeatCount, EHandlerParams ehp, ExecuteWorkSchedule ews)
        {
            // Listing failures always report, with doComm true and an empty preamble.
            staticCatchTransferFile(ex, ref RepeatCount, ehp.LogRequest, "", true, ehp.order, ews);
        }

        /// <summary>
        /// Central failure handler for every retry loop. It either returns, meaning the caller's
        /// while loop tries again, or throws, which ends the loop. Only a WebException that
        /// HandleRepeatExceptions accepts as retryable returns normally. Abort, CalvotecException
        /// and any other exception always rethrow after optionally reporting the failure.
        /// </summary>
        private static void staticCatchTransferFile(Exception ex, ref int RepeatCount, string LogRequest, string preamble, bool doComm, Order order, ExecuteWorkSchedule ews)
        {
            // Abort is checked before CalvotecException so a user cancel is reported as "Request
            // Canceled" and not as a generic error.
            CalvotecAbortException eAbt = ex as CalvotecAbortException;
            if (eAbt != null)
            {
                // user Abort occurred
                if (doComm)
                    staticCommWithExecError("Request Canceled", order, ews);
                throw ex;
            }

            CalvotecException eSiss = ex as CalvotecException;
            if (eSiss != null)
            {
                // non web exception Errors
                if (doComm)
                    staticCommWithExecError(eSiss.ErrorMessage(), order, ews);
                throw ex;
            }

            WebException eWeb = ex as WebException;
            if (eWeb != null)
            {
                // user Abort occurred via another program not using Error codes
                if (eWeb.Status == WebExceptionStatus.RequestCanceled)
                {
                    // A cancelled web request is reported with its logged details and turned into
                    // a CalvotecAbortException, so callers see an abort and not a web error.
                    if (doComm)
                        staticCommWithExecError(LogHandleWebException(eWeb, LogRequest), order, ews);

                    throw new CalvotecAbortException(2, "Webexception reporting Abort");
                }

                // When HandleRepeatExceptions returns true, this method falls through and returns,
                // so the caller's loop repeats with the updated count.
                if (HandleRepeatExceptions(ref RepeatCount) == false)
                {
                    // not a retry condition: report it to the user
                    if (doComm)
                        staticCommWithExecError(LogHandleWebException(eWeb, LogRequest), order, ews);
                    throw ex;
                }
            }
            else
            {
                // Any other exception type is reported with its message and rethrown, never
                // retried.
                if (doComm)
                    staticCommWithExecError(ex.Message, order, ews);
                throw ex;
            }
        }
    }
}
