/*
 * Handles the form's context-menu, button and timer events for the local and remote views:
 * database recovery and maintenance, switching the remote listing between DB and S3, building and
 * stepping through stored batches, the source/destination dialog for copy, move, rename and synch,
 * metadata and header editing, and a version comparison. Most actions end by wrapping a context or
 * worksheet in a CentralCommMsg and producing it onto tc.QueueMC, so the work itself runs off the
 * UI thread. A batch run is a loop split across calls: RunBatch queues one entry with
 * batchAutoEvent attached. timer1_Tick waits for that event, then refreshes both views and calls
 * RunBatch again. The shared batchCnt cursor advances on each call until it reaches the batch
 * length and Ut.BatchRunning is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using WindowForms;
using Shell32FileSystem;
using AmazonFileSystem;
using ThreadMessagesSpace;
using Util;
using OptionsSpace;
using ThreadCentralSpace;
using BatchSpace;

namespace S3Transfer.Forms
{
	/// <summary>
	/// Main form for Sissle, it has two main parts the local and the remote
	/// view.
	/// There can only be one Local and one Remote currently but in
	/// the future it could allow for remote to remote copying.
	/// We can have a different remote type, for example be operating
	/// on 2 different remote providers, such as S3 and Rackspace.
	/// But that is also for a later version
	/// </summary>
	public partial class AmazonS3Transfer : System.Windows.Forms.Form, IAST
	{
		// Source / destination dialog types

		private const int TypeCopy = 0;
		/// <summary>
		/// Type codes passed to DlgSourceDestination and mapped to an Operations value in
		/// SourceDestinationDlg; move and rename both end up as OpMove.
		/// </summary>
		private const int TypeMove = 1;
		private const int TypeRename = 2;
		private const int TypeSynch = 3;

		private void localContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
		}

		private void localRefreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Each context-menu item forwards to the matching button handler, so the menu and the
			// button behave identically.
			localRefreshBtn_Click(sender,e);
		}

		private void localUpOneToolStripMenuItem_Click(object sender, EventArgs e)
		{
			upLocalBtn_Click(sender,e);
		}

		private void localDeleteToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			localDeleteBtn_Click(sender,e);
		}

		void localTreeFolderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.FolderDialogBtn_Click(sender,e);
		}

		void remotRefreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			remoteRefreshBtn_Click(sender,e);
		}

		void remoteUpOneToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UpRemoteBtn_Click(sender,e);
		}

		void remoteTreeFoldersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			remoteFolderDialogBtn_Click(sender,e);
		}

		// Ctrl A pressed for select all

		private void localFileSystem_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A focuses the view, then sends Home, a space and Shift+End, so the list control
			// selects from first to last item through its own keyboard handling.
			if (e.Control && e.KeyCode == Keys.A)
			{
				localFileSystem.Focus();
				SendKeys.Send("{HOME} ");
				SendKeys.Send("+{END}");
			}
		}

		private void s3RemoteFileSystem_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.A)
			{
				s3RemoteFileSystem.Focus();
				SendKeys.Send("{HOME} ");
				SendKeys.Send("+{END}");
			}
		}


		/// <summary>
		/// Shows DlgDBMaintainence over a separate list of bucket entries with DB status merged in.
		/// On OK, with recoverType true it queues CMTDBRecover carrying the selected bucket names.
		/// With false it queues CMTDBMaintenance carrying the list the dialog edited. The dialog's
		/// buttons are enabled only for maintenance.
		/// </summary>
		public static void Recover(bool recoverType)
		{
			CentralCommMsg ccm;
			SortedList<string, BucketClass> CopyBucketInfo = new SortedList<string, BucketClass>();

			List<string> recoverBuckets = new List<string>();

			Ut.ClearLocationCache();
			Ut.GrabLocations();

			try
			{

				DlgDBMaintainence dbai = new DlgDBMaintainence();
				dbai.EnableButtons(!recoverType);

				// Every bucket starts as DBUninitialised; the next loop overwrites the status only
				// for buckets that also have a DB entry, so buckets missing from the DB stay
				// uninitialised. DB entries with no matching bucket are skipped.
				foreach (string key in Ut.BucketInfo.Keys)
				{
					BucketClass bc = Ut.BucketInfo[key];
					bc.DBStatus = DBBucketClass.DBUninitialised;
				}

				foreach (string key in Ut.DBBucketInfo.Keys)
				{
					DBBucketClass dbbc = Ut.DBBucketInfo[key];
					if (Ut.BucketInfoExists(key))
					{
						BucketClass bc = Ut.BucketInfo[key];
						bc.DBStatus = dbbc.DBStatus;
					}
				}

				// The dialog gets its own SortedList of new BucketClass objects built from each
				// entry, and the maintenance message carries that same list.
				foreach (string key in Ut.BucketInfo.Keys)
				{
					BucketClass ab = Ut.BucketInfo[key];
					BucketClass cb = new BucketClass(ab);
					CopyBucketInfo.Add(key,cb);
				}

				dbai.CopyBucketInfo = CopyBucketInfo;

				// Cancelling the dialog queues nothing.
				if (dbai.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				if (recoverType)
				{
					// Recover a particular Bucket thats either missing or out of date in the database

					if (dbai.ChoiceBox.SelectedItems.Count == 0)
					{
						return;
					}

					foreach (ListViewItem lvi in dbai.ChoiceBox.SelectedItems)
					{
						// The first column text of each selected row is sent as the bucket key to
						// recover.
						recoverBuckets.Add(lvi.SubItems[0].Text);
					}

					ccm = new CentralCommMsg(CMType.CMTDBRecover);
					ccm.input = recoverBuckets;
				}
				else
				{
					// Change DB maintenance setting if changed

					ccm = new CentralCommMsg(CMType.CMTDBMaintenance);
					ccm.input = CopyBucketInfo;
				}

				// Produce only enqueues; Recover returns without waiting for the central thread.
				tc.QueueMC.Produce(ccm);

			}
			catch (Exception oops)
			{
				string mess = oops.Message;
			}
		}

		private void recoverDBToolStripMenuItem_Click(object sender, EventArgs e)
		{
			InitOpNoCheck();
			Recover(true);
			// Check all out of date / Missing entries in DB and recover what was received from S3
		}

		private void maintenanceDBToolStripMenuItem_Click(object sender, EventArgs e)
		{
			InitOpNoCheck();
			Recover(false);
			// Maintenance setting
		}

		private void DBS3()
		{
			// Drops the cached root listing ("/$/") so the remote view, once reinitialised at the
			// root, lists buckets again from the newly chosen source instead of from cache.
			Cache.CacheItems.TrimCacheByOp(FHOperations.FHListFolder,"/$/");

			s3RemoteFileSystem.ShellOrS3();
			s3RemoteFileSystem.SetRoot();
			remoteFolderTextBox.Text = "/$/";
			s3RemoteFileSystem.Initialize();

			// The button caption shows the current source. Switching to S3 also blocks the UI
			// thread for one second.
			DBS3Btn.Text = Options.DBForDisplay ? "DB" : "S3";

			if (!Options.DBForDisplay)
			{
				System.Threading.Thread.Sleep(1000);
			}

		}

		private void DBS3Btn_Click(object sender, System.EventArgs e)
		{
			// Flips DBForDisplay, and DBS3 then rebuilds the remote view at the root.
			Options.DBForDisplay = Options.DBForDisplay ? false : true;

			DBS3();
		}


		// Batch Code


		private void batchBtn_Click(object sender, System.EventArgs e)
		{
			// Toggles batch-creation mode; the caption shows which mode is now active.
			Options.BatchMode = Options.BatchMode ? false : true;
			batchBtn.Text = Options.BatchMode ? "Batch" : "Normal";

			if (Options.BatchMode)
			{
				// The normal background colour is kept in the save field so leaving batch mode can
				// restore it.
				save = batchBtn.BackColor;
				batchBtn.ForeColor = Color.Red;
				batchBtn.BackColor = Color.White;
			}
			else
			{
				batchBtn.ForeColor = Color.Black;
				batchBtn.BackColor = save;
			}

		}

		private void runBtn_Click(object sender, System.EventArgs e)
		{
			// A batch cannot start while new entries are still being recorded.
			if (Options.BatchMode)
			{
				Info("Still in Batch Creation Mode");
				return;
			}

			RunBatch();

		}

		private void BatchRemoteNewFolderView(string dstFolder)
		{
			// Lets the remote view navigate by clearing the static DisableControl flag, then sets
			// it back to true. The view stays locked afterwards. The one- and two-second sleeps
			// both block the UI thread.
			System.Threading.Thread.Sleep(1000);
			S3RemoteFileSystem.DisableControl = false;
			RemoteNewFolderView(dstFolder);
			S3RemoteFileSystem.DisableControl = true;
			System.Threading.Thread.Sleep(2000);
		}

		private void RunBatch()
		{
			// Only the first call of a run resets batchCnt to 0 and rereads the batches. Later
			// calls come from timer1_Tick while BatchRunning is true and continue from the current
			// batchCnt.
			if (!Ut.BatchRunning)
			{
				Ut.BatchRunning = true;

				batchCnt = 0;
				ReadBatches();
			}

			List<Batch> batch = null;
			// The batch is looked up by the text box on every call, so changing the name mid-run
			// changes which list batchCnt indexes into.
			string k = batchName.Text;
			// batchOk is cleared for an empty name, a missing key (the indexer throws) or a batch
			// with no entries.
			bool batchOk = true;

			if (string.IsNullOrEmpty(k))
			{
				batchOk = false;
			}
			else
			{
				try
				{
					batch = Ut.Batches.BatchArr[k];

					if (batch.Count == 0)
						batchOk = false;

				}
				catch (Exception noBatch)
				{
					string mess = noBatch.Message;
					batchOk = false;
				}
			}

			if (!batchOk)
			{
				MessageBox.Show("No batch name, or wrong name, or no entries",
					"Batch Fail",
					MessageBoxButtons.OK);
				Ut.BatchRunning = false;
				return;
			}

			// Reaching the end stops the run. For example, with 3 entries, calls at batchCnt 0, 1
			// and 2 queue entries, and the fourth call sees 3 == 3, clears BatchRunning and
			// returns.
			if (batch == null || batchCnt == batch.Count)
			{
				Ut.BatchRunning = false;
				return;
			}

			List<Batch> batchLoc = batch;

			// The post-increment moves the cursor past this entry before it is queued, so the next
			// timer-driven call picks up the following one.
			Batch bat = batchLoc[batchCnt++];

			// Entries store their operation as text, and it is converted back to an Operations
			// value here.
			Operations opn = Batch.StringToOperation(bat.operation);

			switch(opn)
			{
				case Operations.OpLocalToRemote :
				{
					// Upload: the source is a local shell folder sent as a one-item list. The
					// local view moves to the source's parent and the remote view to the
					// destination folder.
					BaseFileSystem.IBaseFolder fold = new Shell32FileSystem.ShellFolder(bat.srcFolder);

					if (fold == null)
						return;

					BaseFileSystem.IBaseFolderItem fi = fold.FolderItem;

					if (fi == null)
						return;

					ArrayList al = new System.Collections.ArrayList();
					al.Add(fi);

					// next prepare to not show change on remote view
					LocalNewFolderView(
						fi.GetFolder.ParentFolder.Path);

					// The event is created once and reused. Resetting it before queueing keeps a
					// signal left over from an earlier entry from making the timer advance too
					// soon.
					if(batchAutoEvent == null)
						batchAutoEvent = new AutoResetEvent(false);
					batchAutoEvent.Reset();

					BatchRemoteNewFolderView(bat.dstFolder);

					// Start Progress Form

					TransferStatus_Load(Operations.OpLocalToRemote);

					ContextPWS cpws = new ContextPWS(Operations.OpLocalToRemote,
						al,localFileSystem,s3RemoteFileSystem, this);

					CentralCommMsg ccm = new
						CentralCommMsg(CMType.GuiRequestsOperation, cpws);

					// timer1_Tick treats a signal on this event as the end of this entry.
					ccm.procAre = batchAutoEvent;
					tc.QueueMC.Produce(ccm);
					break;
				}

				case Operations.OpRemoteToLocal :
				{
					// Download: the source is an S3 folder. The local view goes to the destination
					// and the remote view to the source's parent.
					BaseFileSystem.IBaseFolder ami = new S3Folder((object) bat.srcFolder);

					if (ami == null)
						return;

					BaseFileSystem.IBaseFolderItem fi = ami.FolderItem;

					if (fi == null)
						return;

					ArrayList al = new System.Collections.ArrayList();
					al.Add(fi);

					// next prepare to not show change on local view (unlocked to be navigated,
					// as BatchRemoteNewFolderView does for the remote one)
					localFileSystem.DisableControl = false;
					LocalNewFolderView(bat.dstFolder);


					BatchRemoteNewFolderView(
						fi.GetFolder.ParentFolder.Path);

					if(batchAutoEvent == null)
						batchAutoEvent = new AutoResetEvent(false);
					batchAutoEvent.Reset();

					// Start Progress Form

					TransferStatus_Load(Operations.OpRemoteToLocal);

					ContextPWS cpws =
						new ContextPWS(Operations.OpRemoteToLocal, al, localFileSystem,s3RemoteFileSystem, this);

					CentralCommMsg ccm = new
						CentralCommMsg(CMType.GuiRequestsOperation, cpws);

					ccm.procAre = batchAutoEvent;
					tc.QueueMC.Produce(ccm);
					break;
				}

				case Operations.OpSynchronisation :
				{
					// Synchronisation needs both sides. The local source and the remote
					// destination are each wrapped as a one-item list and passed to
					// ContextSynchPWS.
					BaseFileSystem.IBaseFolder fold = new Shell32FileSystem.ShellFolder(bat.srcFolder);

					if (fold == null)
						return;

					BaseFileSystem.IBaseFolderItem fi =
						fold.FolderItem;

					if (fi == null)
						return;

					ArrayList local = new System.Collections.ArrayList();
					local.Add(fi);

					BaseFileSystem.IBaseFolder remoteit = new S3Folder((object) bat.dstFolder);

					if (remoteit == null)
						return;

					BaseFileSystem.IBaseFolderItem fir = remoteit.FolderItem;

					if (fir == null)
						return;

					ArrayList remote = new System.Collections.ArrayList();
					remote.Add(fir);


					// next prepare to not show change on local and remote view
					LocalNewFolderView(fi.GetFolder.ParentFolder.Path);

					BatchRemoteNewFolderView(fir.GetFolder.ParentFolder.Path);

					if(batchAutoEvent == null)
						batchAutoEvent = new AutoResetEvent(false);
					batchAutoEvent.Reset();

					// Start Progress Form

					TransferStatus_Load(Operations.OpSynchronisation);

					ContextPWS cpws = new ContextSynchPWS(Operations.OpSynchronisation,
						local, LocalFileSystem,S3RemoteFileSystem, remote);

					CentralCommMsg ccm = new
						CentralCommMsg(CMType.GuiRequestsOperation, cpws);

					ccm.procAre = batchAutoEvent;

					tc.QueueMC.Produce(ccm);
					break;
				}
				// Remote-to-remote operations take the source and destination from the stored
				// bucket/folder and file fields.
				case Operations.OpCopy :
				case Operations.OpMove :
				case Operations.OpSynch :
				{
					if(batchAutoEvent == null)
						batchAutoEvent = new AutoResetEvent(false);
					batchAutoEvent.Reset();

					// Start Progress Form

					ArrayList al = new System.Collections.ArrayList();

					TransferStatus_Load(opn);

					// copy/move/synch
					//    Build arraylist from src

					BucketAndKeyName bandkO =
						new BucketAndKeyName(bat.srcFolder + (string.IsNullOrEmpty(bat.srcFile) ? "" : "/$/") + bat.srcFile);
					BaseFileSystem.IBaseFolder remoteit = new S3Folder((object) bandkO.NameS3);

					if (remoteit == null)
						return;

					BaseFileSystem.IBaseFolderItem fir =
						remoteit.FolderItem;

					if (fir == null)
						return;

					al.Add(fir);

					BatchRemoteNewFolderView(fir.GetFolder.ParentFolder.Path);

					// where does the selected object requested for copy/move/synch go to/from
					// destination bucket

					BucketAndKeyName bandkN =
						new BucketAndKeyName(bat.dstFolder + (string.IsNullOrEmpty(bat.dstFile) ? "" : "/$/") + bat.dstFile);

					// put it into context

					ContextPWS cpws =
						new ContextCopyPWS(opn, al,bandkN.BucketName,bandkN.KeyName,"",
						localFileSystem,	s3RemoteFileSystem);

					CentralCommMsg ccm = new
						CentralCommMsg(CMType.GuiRequestsOperation, cpws);

					ccm.procAre = batchAutoEvent;

					tc.QueueMC.Produce(ccm);

					break;
				}
				default :
				{
					break;
				}

			}
		}

		/// <summary>
		/// Runs on every tick: refreshes the item-count and size labels of both views, then drives
		/// any running batch.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			localItemsStatusLabel.Text = this.localFileSystem.DirItems.ToString();
			localSizeStatusLabel.Text = Ut.PrintSize(this.localFileSystem.DirSize);

			remoteItemStripStatusLabel.Text = this.s3RemoteFileSystem.DirItems.ToString();
			remoteSizeStripStatusLabel.Text = Ut.PrintSize(this.s3RemoteFileSystem.DirSize);

			if (Ut.BatchRunning && batchAutoEvent != null)
			{
				// Polls with a 10 ms timeout so the UI thread is not held. A successful wait on an
				// AutoResetEvent clears it, so each completion advances the batch exactly once:
				// close the progress form, refresh both views, then queue the next entry.
				if (batchAutoEvent.WaitOne(10, false))
				{
					LockControls(true);
					TransferStatus_Close();
					localFileSystem.RefreshView();
					s3RemoteFileSystem.RefreshView();
					RunBatch();
				}
			}
		}

		private void inspectBtn_Click(object sender, System.EventArgs e)
		{
			// Rereads the batches on each inspect. Unlike RunBatch, an empty name skips the lookup
			// and leaves batchOk true, so the dialog opens with an empty key.
			ReadBatches();

			List<Batch> batch = null;
			string k = batchName.Text;
			bool batchOk = true;

			if (!string.IsNullOrEmpty(k))
			{
				try
				{
					batch = Ut.Batches.BatchArr[k];

					if (batch.Count == 0)
						batchOk = false;

				}
				catch (Exception noBatch)
				{
					string mess = noBatch.Message;
					batchOk = false;
				}
			}

			if (!batchOk)
			{
				MessageBox.Show("No batch name, or wrong name, or no entries",
					"Batch Fail",
					MessageBoxButtons.OK);
				Ut.BatchRunning = false;
				return;
			}

			DlgBatch dlgbatch = new DlgBatch();
			dlgbatch.Key = k;

			dlgbatch.ShowDialog();
		}

		/// <summary>
		/// Copies the header and metadata defaults into the dialog and writes them back to Options
		/// only on OK; cancelling leaves Options unchanged.
		/// </summary>
		private void headersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DlgHeaders dlghdr = new DlgHeaders();

			dlghdr.CacheControl = Options.CacheControl;
			dlghdr.ContentDisposition = Options.ContentDisposition;
			dlghdr.ContentEncoding = Options.ContentEncoding;
			dlghdr.ContentLanguage = Options.ContentLanguage;

			dlghdr.Expires = Options.Expires;

			dlghdr.HdrName1 = Options.HdrName1;
			dlghdr.HdrName2 = Options.HdrName2;
			dlghdr.HdrValue1 = Options.HdrValue1;
			dlghdr.HdrValue2 = Options.HdrValue2;

			if (dlghdr.ShowDialog() == DialogResult.OK)
			{
				Options.CacheControl = dlghdr.CacheControl;
				Options.ContentDisposition = dlghdr.ContentDisposition;
				Options.ContentEncoding = dlghdr.ContentEncoding;
				Options.ContentLanguage = dlghdr.ContentLanguage;

				Options.Expires = dlghdr.Expires;

				Options.HdrName1 = dlghdr.HdrName1;
				Options.HdrName2 = dlghdr.HdrName2;
				Options.HdrValue1 = dlghdr.HdrValue1;
				Options.HdrValue2 = dlghdr.HdrValue2;
			}

		}

		private void convertFolderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			InitOpNoCheck();

			string bucketName;
			string folderName;

			string sz = s3RemoteFileSystem.ParentFolderItem.Path;

			// The root path lists buckets, so a conversion needs the view to be inside a bucket,
			// and that bucket must pass WritingToCalvotecBucket.
			if (sz == "/$/")
			{
				Info("Go Into Bucket and Retry");
				return ;
			}
			else
			{
				if (!WritingToCalvotecBucket(sz))
				{
					Info("Trying to convert a non Sissle bucket");
					return ;
				}
			}

			DialogResult dr = MyMessageBox.Show("You are about to convert an old Beta Sissle bucket to its new format.\n" +
				"Only Sissle buckets, do not apply to buckets created by Firefox S3Organiser, etc, or you will damage the bucket.\n" +
				"The process is only applied once per old Sissle bucket and involves a lenghthy reading of files and directories followed by a shorter step of converting the folder markers to the new format.\n" +
				"Be patient. Start with your smallest buckets first to get a feeling of time required.\n" +
				"Killing the program will not damage your S3 files but running to completion is preferred.",
				"Convert to New Format",
				MessageBoxButtons.OKCancel);

			if (dr == DialogResult.Cancel)
			{
				return;
			}


			Order o = null;

			BucketAndKeyName bandk =
				new BucketAndKeyName(sz);

			bucketName = bandk.BucketName;
			folderName = bandk.KeyName;

			// Only the bucket name goes into the order; the key part of the path is not used here.
			// Controls are locked before the worksheet is queued.
			o = new OrdConvertDir(bucketName);
			LockControls(false);

			List<Order> l = new List<Order>();
			l.Add(o);
			WorkSheet w = new WorkSheet(Operations.OpTool, l);

			CentralCommMsg ccm = new
				CentralCommMsg(CMType.WorkSheetEditted,w);

			// Worksheet messages carry Status true; the operation contexts above are sent as
			// GuiRequestsOperation instead.
			ccm.Status = true;

			tc.QueueMC.Produce(ccm);

		}

		private void externalBucketsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExternalBuckets();
		}

		public delegate void ExternalBucketsDelegate();

		public void ExternalBuckets()
		{
			// When called off the UI thread, the method re-invokes itself through Invoke, which
			// blocks until the UI-thread call has run.
			if (this.InvokeRequired)
			{
				ExternalBucketsDelegate d = new ExternalBucketsDelegate(ExternalBuckets);
				if (d != null)
					this.Invoke(d, new object[] { });
				d -= new ExternalBucketsDelegate(ExternalBuckets); d = null;
				return;
			}

			DlgExternalBuckets ebdlg = new DlgExternalBuckets();

			if (ebdlg.ShowDialog() == DialogResult.OK)
			{
				// trim cache for initial listing
				Cache.CacheItems.TrimCacheByOp(FHOperations.FHListFolder,"/$/");

				RemoteRefresh();

				remoteFolderTextBox.Text = "/$/";
			}
		}


		/*********************************************************************
		 * button clicks
		 *********************************************************************/
		private void synchBtn_Click(object sender, System.EventArgs e)
		{
			// Copy and move go straight to the dialog; rename and synch first check the selection
			// in RenameBtn and SynchBtn.
			SynchBtn();
		}

		private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CopyBtn();
		}

		private void renameToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			RenameBtn();
		}

		private void moveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			MoveBtn();
		}

		private void synchToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SynchBtn();
		}

		private void copyBtn_Click(object sender, System.EventArgs e)
		{
			CopyBtn();
		}

		private void renameBtn_Click(object sender, System.EventArgs e)
		{
			RenameBtn();
		}

		private void moveBtn_Click(object sender, System.EventArgs e)
		{
			MoveBtn();
		}


		private void CopyBtn()
		{
			SourceDestinationDlg(TypeCopy);
		}

		private void RenameBtn()
		{
			// Rename accepts exactly one selected item, and it must not be a folder.
			ArrayList alSel = s3RemoteFileSystem.MySelectedItems;

			// should not be zero due to enable/disable

			if (alSel.Count == 0)
			{
				Info("Select Some remote Source item");
				return ;
			}

			if (alSel.Count != 1 )
			{
				Info("Select One Item Only to Rename");
				return;
			}

			if (((BaseFileSystem.IBaseFolderItem) alSel[0]).IsFolder)
			{
				Info("Use Move instead of Rename");
				return;
			}

			SourceDestinationDlg(TypeRename);
		}

		private void MoveBtn()

		{
			SourceDestinationDlg(TypeMove);

		}

		private void SynchBtn()
		{
			// Synch accepts exactly one selected item, and it must be a folder.
			ArrayList alSel = s3RemoteFileSystem.MySelectedItems;

			// should not be zero due to enable/disable

			if (alSel.Count == 0)
			{
				Info("Select Some remote Source item");
				return ;
			}

			if (alSel.Count != 1 )
			{
				Info("Select One Item Only to Synch");
				return;
			}

			if (! ((BaseFileSystem.IBaseFolderItem) alSel[0]).IsFolder)
			{
				Info("Can only Synchronise folders");
				return;
			}

			SourceDestinationDlg(TypeSynch);

		}


		/*********************************************************************
		 * Support 3 ops of copy/move and synch and batch of 1 op
		 *********************************************************************/

		private void SourceDestinationDlg(int type)
		{
			// Seeds DlgSourceDestination from the remote selection, validates what the user
			// enters, maps the type to an Operations value and queues a ContextCopyPWS for the
			// whole selection.
			string bucketName = null;
			string folderName = null;
			string fileName = null;
			bool multiselect = false;

			InitOpNoCheck();

			// Get all selected items here from S3 file system

			// get all selected items to be acted upon

			// Source dest dialog

			ArrayList alSel = s3RemoteFileSystem.MySelectedItems;

			// should not be zero due to enable/disable

			if (alSel.Count == 0)
			{
				Info("Select Some remote Source item");
				return ;
			}

			// Any selection of more than one item counts as multiselect, which is refused at the
			// root where the items are buckets.
			multiselect = (alSel.Count == 1) ? false : true;

			// If multi selected items, ensure that no bucket selected, no folders or files at top level

			if (multiselect && s3RemoteFileSystem.CurrentDir == "/$/")
			{
				Info("Can not Select multiple Buckets");
				return ;
			}

			// The first selected item's path supplies the source bucket for every case below.
			BaseFileSystem.IBaseFolderItem fi = (BaseFileSystem.IBaseFolderItem) alSel[0];

			DlgSourceDestination dsds = new DlgSourceDestination(type);

			BucketAndKeyName bandk =
				new BucketAndKeyName(fi.Path);

			dsds.SourceBucket = bandk.BucketName;

			if (multiselect)
			{
				// folder name is all the item in the path, even if an item is selected, parent is to be used
				string folder1 = AmazonFileSystem.PathBuilder.ParentOfFile(bandk.KeyName);

				// ParentOfFile returning "/" means the bucket's top level, which the dialog
				// expects as an empty folder.
				if (folder1 == "/")
				{
					folder1 = "";
				}

				dsds.SourceFolder = folder1;

				// for multiple it is assumed that all are files.

				dsds.SourceFile = "*";
			}
			else if (type == TypeRename)
			{
				// Rename presets the destination bucket and folder to the source's own, so only
				// the file name is meant to change.
				string folder1 = AmazonFileSystem.PathBuilder.ParentOfFile(bandk.KeyName);

				if (folder1 == "/")
					folder1 = "";

				dsds.SourceFolder = folder1;
				dsds.DestinationFolder = folder1;
				dsds.SourceFile = AmazonFileSystem.PathBuilder.GetLastName(bandk.KeyName);
				dsds.DestinationBucket = bandk.BucketName;
			}
			else if (fi.IsFolder)
			{
				dsds.SourceFolder = bandk.KeyName;
				dsds.SourceFile = "";
			}
			else
			{
				string folder2 = AmazonFileSystem.PathBuilder.ParentOfFile(bandk.KeyName);

				if (folder2 == "/")
				{
					folder2 = "";
				}

				dsds.SourceFolder = folder2;
				dsds.SourceFile = AmazonFileSystem.PathBuilder.GetLastName(bandk.KeyName);
			}

			// The folder marker is set for a multiselect or a folder, and cleared for a single
			// file.
			dsds.FolderMkr((multiselect ? true : (fi.IsFolder ? true : false)));

			if (dsds.ShowDialog() == DialogResult.OK)
			{
				// Get all selected items here from S3 file system

				bucketName = dsds.DestinationBucket;
				folderName = dsds.DestinationFolder;
				fileName = dsds.DestinationFile;

				// must have a valid bucket name

				if (string.IsNullOrEmpty(bucketName))
				{
					Info("No Destination Bucket Selected");
					MyMessageBox.Show("No Destination Bucket Selected",
						"Input Missing",
						MessageBoxButtons.OK);
					return ;
				}

				// Rename file has same bucket/folder but different filename

				if (type == TypeRename)
				{
					// Rename is refused only when the file name is unchanged; bucket and folder
					// are not compared here.
					if (fileName == dsds.SourceFile)
					{
						Info("Rename file is the same.");
						MyMessageBox.Show("Rename file is the same.",
							"Input Silly",
							MessageBoxButtons.OK);
						return;

					}
				}
				else
				{
					// Copy, move and synch are refused only when bucket, folder and file all match
					// the source.
					if (bucketName == dsds.SourceBucket &&
						folderName == dsds.SourceFolder &&
						fileName == dsds.SourceFile)
					{
						Info("Copy / Move file is the same.");
						MyMessageBox.Show("Copy / Move file is the same.",
							"Input Silly",
							MessageBoxButtons.OK);
						return;
					}
				}
			}
			else
			{
				return ;
			}

			// Get operation type and enter the appropriate operation into batch if need be and check if batch ready to run

			Operations opn;

			switch(type)
			{
				case TypeSynch :
				{
					opn = Operations.OpSynch;
					break;
				}
				case TypeCopy :
				{
					opn = Operations.OpCopy;
					break;
				}
				default :
				{
					// move and rename are both carried out as a move
					opn = Operations.OpMove;
					break;
				}
			}

			// When InitBatch returns false, no progress form is shown and nothing is queued.
			if (!InitBatch(opn))
				return;

			TransferStatus_Load(opn);

			// copy actual operation

			ContextPWS cpws =
				new ContextCopyPWS(opn, alSel,bucketName, folderName, fileName,
				localFileSystem,	s3RemoteFileSystem);

			// SetBatchData receives the finished context before the message is produced.
			SetBatchData(cpws);

			CentralCommMsg ccm = new
				CentralCommMsg(CMType.GuiRequestsOperation, cpws);

			// Unlike a batch entry, no completion event is attached here.
			tc.QueueMC.Produce(ccm);
		}

		private void changMetaDataBtn_Click(object sender, EventArgs e)
		{
			InitOpNoCheck();

			// Queues the pending metadata changes for the current selection.
			// alterMetaDataDialogToolStripMenuItem_Click enables this button only when
			// ChangeMetaDataClass holds adds, removals or changes.
			ArrayList al = s3RemoteFileSystem.MySelectedItems;

			if (al.Count == 0)
			{
				Info("Select Something to Transfer");
				return;
			}
			else
			{
				TransferStatus_Load(Operations.OpChangeMetdata);

				ContextPWS cpws =
					new ContextPWS(Operations.OpChangeMetdata, al,localFileSystem,s3RemoteFileSystem, this);

				CentralCommMsg ccm = new
					CentralCommMsg(CMType.GuiRequestsOperation, cpws);

				tc.QueueMC.Produce(ccm);
			}

		}

		private void alterMetaDataDialogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sl is handed to OrdMetaData and, after the wait below, to DlgChangeMetaData.
			SortedList sl = new SortedList();

			InitOpNoCheck();

			ArrayList al = s3RemoteFileSystem.MySelectedItems;

			if (al.Count == 0)
			{
				Info("Select Something to Read");
				return;
			}
			else if (al.Count != 1)
			{
				Info("Select Only 1 item");
				return;
			}

			BaseFileSystem.IBaseFolderItem selItem =
				(BaseFileSystem.IBaseFolderItem ) al[0];

			BucketAndKeyName bandk =
				new BucketAndKeyName(selItem.Path);

			// if no KeyName then selecting a bucket

			if (bandk.KeyName == "/" || bandk.KeyName == "" )
			{
				Info("Not Relevant to Buckets");
				return;
			}

			List<Order> l = new List<Order>();

			if (! string.IsNullOrEmpty(selItem.Path))
			{
				Order o = new OrdMetaData(selItem.Path,sl);
				l.Add(o);
			}

			if (l.Count == 0)
				return ;

			WorkSheet w = new WorkSheet(Operations.OpMetdata, l);

			CentralCommMsg ccm = new
				CentralCommMsg(CMType.WorkSheetEditted,w);

			ccm.Status = true;

			ccm.procAre = new AutoResetEvent(false);

			// ProduceAndWait blocks the UI thread until the central thread signals procAre, so the
			// dialog opens only after the read has finished.
			tc.QueueMC.ProduceAndWait(ccm, ccm.procAre);

			// All retrieved for later display and eventual processing to by AddHeadersAndMetaData for upload after change of client site //

			DlgChangeMetaData dlgcm = new DlgChangeMetaData(sl, selItem.Path);
			if (dlgcm.ShowDialog() == DialogResult.OK)
			{
				// The button's enabled state follows whether the dialog left any pending metadata
				// change in ChangeMetaDataClass.
				if (ChangeMetaDataClass.AddMeta.Count > 0 || ChangeMetaDataClass.RemMeta.Count > 0 || ChangeMetaDataClass.ChangeMeta.Count > 0)
				{
					changeMetaDataBtn.Enabled = true;
				}
				else
				{
					changeMetaDataBtn.Enabled = false;
				}
			}
		}

		public bool CheckUpdates()
		{
			int[] tpi = new int[4];
			byte[] buf = UpdateBuffer();

			StringBuilder sb = new StringBuilder();

			// Each byte up to the first zero becomes one char.
			for (int i = 0; i < buf.Length; i++)
			{
				if (buf[i] == 0) break;

				char c = ((char) buf[i]);

				sb.Append(c);
			}

			string tps = sb.ToString();

			// no versions retrieved so return

			if (tps == null || tps.Length < 18)
			{
				return false;
			}

			string[] tpa = tps.Split('\n');

			// The first four newline-separated fields are parsed as integers in the same order as
			// the current version's four parts below.
			for (int i = 0; i < tpi.GetLength(0) ; i++)
			{
				int j = int.Parse(tpa[i]);
				tpi[i] = j;
			}

			int[] tpic = new int[4];
			tpic[0] = int.Parse(Options.SissleVersionMajor);
			tpic[1] = int.Parse(Options.SissleVersionMinor);
			tpic[2] = int.Parse(Options.SissleVersionBuild);
			tpic[3] = int.Parse(Options.SissleRevisionNumber);

			bool greater = false;

			// Parts are compared left to right, and the first difference decides. For example,
			// fetched 1,2,0,5 against current 1,1,9,9 matches at part 0, then 2 > 1 at part 1 sets
			// greater. All parts equal leaves greater false.
			for (int i = 0; i < tpi.GetLength(0) ; i++)
			{
				if (tpi[i] > tpic[i])
				{
					greater = true;
					break;
				}
				else if (tpi[i] < tpic[i])
				{
					break;
				}
			}

			if (greater)
			{
				LinkForm lfdlg = new LinkForm(tpi,tpic,tpa);
				lfdlg.ShowDialog();
			}

			// The check date is recorded whenever four parts were parsed, whether or not a newer
			// version was found.
			Options.LastUpdateDate =
				DateTime.Now;

			return greater;
		}
	}
}
