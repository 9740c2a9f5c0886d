/*
 * Handles a set of the main transfer window's commands: update checks, signed web links,
 * CloudFront setup, sectioned downloads, search, opening S3 files in a browser, and drag and drop
 * between Explorer and the S3 list. It also holds a timer-driven self-test and a static class of
 * license strings. Search is not run on the UI thread; it is posted as a CentralCommMsg to
 * tc.QueueMC. Public methods that may be called from worker threads re-enter themselves on the UI
 * thread through Invoke. The field dataObj is shared by the drag handlers and exists only while
 * this window's own drag is running.
 */
#region "Using"

using System;
using System.ComponentModel;

using System.Collections;
using System.Collections.Generic;


using System.Security.Cryptography;
using System.Drawing;
using System.Diagnostics;


using System.IO;


using System.Web;
using System.Data;
using System.Windows.Forms;


using S3Transfer;


using System.Timers;
using S3Transfer.FileSystems.Windows;

#endregion

namespace S3Transfer.Forms
{
	using ThreadCentralSpace;
	using ThreadMessagesSpace;
	using BaseFileSystem;
	using AmazonFileSystem;

	public partial class AmazonS3Transfer : System.Windows.Forms.Form, IAST
	{
		#region "Declarations"
		// --------------------------------------------------------------------
		#region "From Amazon's Quick Start C# Sample Code"

		private static System.Drawing.Color save;
		
		#endregion

			
		#region "Settings"

		private delegate void TestClick(object sender, EventArgs e);

		#endregion

		#region "Updates"

		
		/// <summary>
		/// Runs CheckUpdates only when more than ChkUpdateDays whole days have passed since
		/// LastUpdateDate. A value of zero or less turns checking off, and any exception is
		/// discarded. For example, with 7 days and a last check 8 days ago, tsp is 8 days, Compare
		/// returns 1 and a check runs. At exactly 7 days Compare returns 0 and nothing happens.
		/// </summary>
		public void UpdateTest()
		{
			if (OptionsSpace.Options.ChkUpdateDays <= 0)
				return;
			try
			{
				DateTime dtn = DateTime.Now;

                TimeSpan tsp = dtn - OptionsSpace.Options.LastUpdateDate;
                TimeSpan tsmax = new TimeSpan(OptionsSpace.Options.ChkUpdateDays, 0, 0, 0);

                int cmp = TimeSpan.Compare(tsp, tsmax);
				if (cmp == 1)
					CheckUpdates();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds a connection from the first AEWS entry and returns whatever bytes its
		/// UpdateBuffer call yields. Init is called first, before UpdateBuffer.
		/// </summary>
		public byte [] UpdateBuffer()
		{
			com.amazon.s3.AWSAuthConnection conn = new com.amazon.s3.AWSAuthConnection(Util.Ut.Tc.AEWS[0]);
			conn.Init();
			byte [] bytes = conn.UpdateBuffer();
			return bytes;
		}
		#endregion

		#endregion

		#region "Menu Events"


		private void checkUpdatesStripMenuItem_Click(object sender,
			System.EventArgs e)
		{
			// The message box appears only when CheckUpdates reports false. When it returns true,
			// nothing further happens here.
			if (!CheckUpdates())
			{
				string St = "Your Calvotec is the Latest Version";
				Util.MyMessageBox.Show(St, "Check For Updates",
					MessageBoxButtons.OK);
			}
		}
        
		/// <summary>
		/// Requires exactly one selected item that is not a folder before opening the link dialog.
		/// </summary>
		private void webLinkToolStripMenuItem_Click(
			object sender, System.EventArgs e)
		{
			ArrayList sels = s3RemoteFileSystem.MySelectedItems;
			if (sels.Count == 0)
			{
				this.Info("Select A File");
				return;
			}

			if (sels.Count != 1)
			{
				this.Info("Select One Item Only");
				return;
			}

			IBaseFolderItem sit = (IBaseFolderItem)sels[0];

			if (sit.IsFolder)
			{
				this.Info("Only Select Files");
				return;
			}

			DlgWebLink dlg = new DlgWebLink();

			// The item's path is split into a bucket name and a key name, which are the two values
			// the dialog needs to build the link.
			BucketAndKeyName bk =
				new BucketAndKeyName(((IBaseFolderItem)sels[0]).Path);

			dlg.Bucket = bk.BucketName;
			dlg.Key = bk.KeyName;

			// The expiry and SSL settings are copied into the dialog and copied back after it
			// closes. This makes the form's fields carry the user's last choices into the next use
			// of the dialog and into DisplayBtn, which reads useSSL.
			dlg.ExpiresDate = expiresDate;
			dlg.ExpiresTime = expiresTime;
			dlg.DateOverMinutes = dateOverMinutes;
			dlg.TimeUpDown = timeUpDown;
			dlg.UseSSL = useSSL;

			dlg.ShowDialog();

			expiresDate = dlg.ExpiresDate;
			expiresTime = dlg.ExpiresTime;
			dateOverMinutes = dlg.DateOverMinutes;
			timeUpDown = dlg.TimeUpDown;
			useSSL = dlg.UseSSL;

		} // function

		#region "Amazon CloudFront"

		/// <summary>
		/// Opens the CloudFront dialog with the given bucket preselected, or with an empty string
		/// for none. It also passes the names of every item currently listed in the remote view.
		/// </summary>
		private void CallCloudFront(string buck)
		{
			ArrayList sels = s3RemoteFileSystem.MySelectedItems;

			CloudFront cdf = new CloudFront(
				Tc.AEWS[0]);
			cdf.Bucket = buck;
			List<string> Buckets = new List<string>();
			foreach (IBaseFolderItem i in s3RemoteFileSystem.ArrFolderItems)
			{
				Buckets.Add(i.Name);
			}
			cdf.Buckets = Buckets;
			cdf.ShowDialog();
		}

		private void cloudFrontToolStripMenuItem_Click(object sender,
			System.EventArgs e)
		{
			CloudFrontMenu();

		}
		private delegate void CloudFrontMenuDelegate();
		/// <summary>
		/// If called off the UI thread, the method re-invokes itself synchronously on the UI thread
		/// and returns. All checks below therefore run on the UI thread.
		/// </summary>
		public void CloudFrontMenu()
		{
			if (this.InvokeRequired)
			{
				CloudFrontMenuDelegate cf = new CloudFrontMenuDelegate(
					this.CloudFrontMenu);
				if (cf != null)
					this.Invoke(cf);

				cf = null;
				return;
			}

			// The remote view must be showing the root path "/$/", where the listed items are
			// buckets. Otherwise the CloudFront dialog is not opened.
			if (s3RemoteFileSystem.ParentFolderItem.Path != "/$/")
			{
				Info("Only Operates at Bucket Level");
				return;
			}
            
			ArrayList sels = s3RemoteFileSystem.MySelectedItems;
			// With no selection, the dialog opens with no bucket chosen. With exactly one
			// selection, that item's bucket name is used. Two or more selections are refused.
			if (sels.Count == 0)
			{
				CallCloudFront("");
				return;
			}
			if (sels.Count > 1)
			{
				Info("Select One Item Only");
				return;
			}

			
			BucketAndKeyName bk = new BucketAndKeyName(
				(((IBaseFolderItem)sels[0]).Path));
			CallCloudFront(bk.BucketName);

		} // function

		#endregion

		#region "Get in Sections"

		/// <summary>
		/// Accepts only a single selected file after InitOpWithCheck succeeds. It then starts the
		/// normal remote-to-local download through RemoteToLocal_Click.
		/// </summary>
		private void rangeButton_Click(object sender,
			System.EventArgs e)
		{
			if (!InitOpWithCheck())
				return;

			ArrayList sels = s3RemoteFileSystem.MySelectedItems;

			if (sels.Count == 0)
			{
				Info("Select Something");
				return;
			}
			if (sels.Count > 1)
			{
				Info("Select One Item Only");
				return;
			}

			if (((IBaseFolderItem)sels[0]).IsFolder)
			{
				Info("Only Select a file - not a folder or bucket");
				return;
			}

			RemoteToLocal_Click(sender, e);

			// The SplitDownload option is set only after RemoteToLocal_Click has returned.
			OptionsSpace.Options.SplitDownload = true;


		}

		#endregion

		#region "Search S3"

		/// <summary>
		/// Needs at least one selected remote item. It loads the status view for a search, then
		/// hands the selection and both views to the central queue as a GuiRequestsOperation
		/// message.
		/// </summary>
		private void searchToolStripMenuItem_Click(object sender,
			System.EventArgs e)
		{
			if (!InitOpWithCheck())
				return;

			ArrayList sels = s3RemoteFileSystem.MySelectedItems;

			if (sels.Count <= 0)
			{
				Info("Select Something to Search");
				return;
			}

			TransferStatus_Load(Operations.OpSearch);

			// The remote view's DisableControl flag is set to false before the request is queued.
			s3RemoteFileSystem.DisableControl = false;

			ContextPWS cpws = new ContextPWS(Operations.OpSearch,
				sels, localFileSystem, s3RemoteFileSystem, this);
			CentralCommMsg cm = new CentralCommMsg(CMType.GuiRequestsOperation, cpws);
			AmazonS3Transfer.tc.QueueMC.Produce(cm);



		}

		/// <summary>
		/// The button shares the menu item's handler, so both follow the same checks.
		/// </summary>
		private void searchBtn_Click(object sender, System.EventArgs e)
		{
			searchToolStripMenuItem_Click(sender, e);
		}


		#endregion

		#region "Display"

		private void displayBtn_Click(object sender, System.EventArgs e)
		{
			ArrayList its = s3RemoteFileSystem.MySelectedItems;
			DisplayBtn(its);
		}
		private delegate void DisplayBtnDelegate(ArrayList its);
		/// <summary>
		/// Opens each selected non-folder item in the system's default handler through a pre-signed
		/// GET URL. Folders in the selection are skipped without a message.
		/// </summary>
		public void DisplayBtn(ArrayList its)
		{
			if (this.InvokeRequired)
			{
				DisplayBtnDelegate db = new DisplayBtnDelegate(this.DisplayBtn);
				if (db != null)
					this.Invoke(db, new object[] { its });

				db = null;
				return;
			}

			int maxOver = 10;

			InitOpNoCheck();
			// Above 10 items, the user must confirm. Cancel stops before any URL is generated; 10
			// or fewer items open without asking.
			if (its.Count > maxOver)
			{
				DialogResult dr = Util.MyMessageBox.Show(
					"You have requested a large number ("
				+ its.Count.ToString()
				+ ") of files to be displayed. " + "Is this correct ?", "Display", MessageBoxButtons.OKCancel);
				if (dr == DialogResult.Cancel)
					return;
			}

			foreach (IBaseFolderItem it in its)
			{
				if (!it.IsFolder)
				{
					BucketAndKeyName bk = new BucketAndKeyName(it.Path);
                    
					// The signer uses the stored access key pair and the same SSL choice last
					// saved from the web-link dialog.
					com.amazon.s3.QueryStringAuthGenerator gen =
						new com.amazon.s3.QueryStringAuthGenerator(
						OptionsSpace.Options.AwsAccessKeyId,
						OptionsSpace.Options.AwsSecretAccessKey,
						useSSL);

					gen.ExpiresIn = 120000; // Two Minutes - enough !!
					string url = gen.get(bk.BucketName, bk.KeyName, null);
					if (!string.IsNullOrEmpty(url))
					{


						// An item whose URL is empty is skipped. A failure to start the URL is
						// ignored so that the remaining items are still opened.
						try
						{
							System.Diagnostics.Process.Start(url);
						}
						catch
						{
						}

					}
				}
			}

		} // function
		#endregion



		private void s3RemoteFileListView_DragEnter(
			object sender, System.Windows.Forms.DragEventArgs e)
		{

			// A copy is offered only when the data carries a file list and the source allows
			// copying. Anything else gets None, so the cursor shows the drop as refused.
			if ((e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop)) &&
				(e.AllowedEffect & System.Windows.Forms.DragDropEffects.Copy) != 0)
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;

			}
			else
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}

		}

		/// <summary>
		/// Turns files and folders dropped from Explorer into shell items and uploads them to the
		/// current remote location.
		/// </summary>
		private void s3RemoteFileListView_DragDrop(
			object sender, System.Windows.Forms.DragEventArgs e)
		{

			// Retrieve a list of files from the data object.
			String[] files = (String[])e.Data.GetData(
				DataFormats.FileDrop, false);
			String[] fmts = e.Data.GetFormats(true);

			bool isDir = false;
			string parent = "";
			ArrayList items = new ArrayList();

			// Each path must exist as a file or as a folder. If any path is neither, the whole
			// drop is abandoned and nothing is uploaded.
			foreach (string s in files)
			{
				FileInfo fi = new FileInfo(s);
				DirectoryInfo di = new DirectoryInfo(s);

				if (fi.Exists)
					isDir = false;
				else
					if (di.Exists)
						isDir = true;
					else
						return;

				IBaseFolderItem fitem = null;
				IBaseFolder fol = null;
				// A folder becomes a shell folder, and its own folder item is used. The first
				// item's parent becomes the upload's source parent for the whole batch.
				if (isDir)
				{
					fol = new Shell32FileSystem.ShellFolder(fi.FullName);
					if (string.IsNullOrEmpty(parent))
						parent = PathBuilder.ParentOfFolder(fol.Path);
					fitem = fol.FolderItem;

					string tem = fitem.Path;
				}
				else
				{
					// Is a File
					Shell32FileSystem.ShellFolder Sf =
						new Shell32FileSystem.ShellFolder(
						PathBuilder.ParentOfFile(fi.FullName));
					if (string.IsNullOrEmpty(parent))
						parent = PathBuilder.ParentOfFile(fi.FullName);
					fitem = Sf.Items().Item(fi.Name);
					string tem = fitem.Path;
				}


				items.Add(fitem);
			} // foreach

			// If no parent was found, nothing is uploaded.
			if (string.IsNullOrEmpty(parent))
				return;

			// JustDoIt is set right before LocalToRemote is called.
			OptionsSpace.Options.JustDoIt = true;
			LocalToRemote(items, parent);

		}

		/// <summary>
		/// Starts a drag of the selected S3 items out to Explorer or another drop target. Nothing
		/// starts when the selection is empty.
		/// </summary>
		private void s3RemoteFileListView_ItemDrag(object sender,
			System.Windows.Forms.ItemDragEventArgs e)
		{
			if (s3RemoteFileSystem.MySelectedItems.Count == 0)
			{
				return;
			}

			// The data object offers a temporary file list as the file drop and asks for a move
			// effect. The InShellDragLoop entry stays 1 while the drag is live; QueryContinueDrag
			// sets it to 0 when the drop happens.
			dataObj = new ShellDataObject(
				this, s3RemoteFileSystem.MySelectedItems);
			dataObj.SetDragLoopMode(true);
			dataObj.SetData(System.Windows.Forms.DataFormats.FileDrop,
				dataObj.TempFileList());
			dataObj.SetData("Preferred DropEffect",
				System.Windows.Forms.DragDropEffects.Move);
			dataObj.SetData("InShellDragLoop", 1);

			// Drops onto the remote view are switched off for the length of its own drag.
			// QueryContinueDrag switches them back on when the drag ends.
			s3RemoteFileSystem.AllowDrop = false;

			// While the drag runs, the local view shows the temp folder. The previous directory is
			// saved in p and restored once DoDragDrop returns, which happens only when the drag
			// has finished.
			string p = localFileSystem.CurrentDir;
			LocalNewFolderView(Util.Ut.GetTempPath());
			OptionsSpace.Options.JustDoIt = true;
			s3RemoteFileSystem.DoDragDrop(dataObj,
				System.Windows.Forms.DragDropEffects.Move);

			LocalNewFolderView(p);

			// Clearing dataObj marks the end of this view's own drag, which DragOver relies on.
			dataObj = null;
		}

		private void s3RemoteFileListView_QueryContinueDrag(object sender,
			System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			// Escape cancels the drag and lets the remote view accept drops again.
			if (e.EscapePressed == true)
			{
				e.Action = System.Windows.Forms.DragAction.Cancel;
				s3RemoteFileSystem.AllowDrop = true;
				return;
			}

			// A KeyState of 0 means every mouse button and modifier key has been released. That is
			// treated as the drop: InShellDragLoop is cleared and drops onto the remote view are
			// allowed again.
			if (e.KeyState == 0)
			{
				dataObj.SetData("InShellDragLoop", 0);
				e.Action = System.Windows.Forms.DragAction.Drop;
				s3RemoteFileSystem.AllowDrop = true;
				return;
			}
            
			e.Action = System.Windows.Forms.DragAction.Continue;

		}

		private void s3RemoteFileListView_DragOver(
			object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Data without a file list (text, say) from elsewhere gets None, as it has nothing to
			// upload. File-drop data arriving while this view's own drag is active (dataObj set)
			// gets None, so items cannot be dropped back onto their source.
			if ((!e.Data.GetDataPresent(
				System.Windows.Forms.DataFormats.FileDrop)) &&
				(dataObj == null))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				return;
			}

			if ((e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
				&& (dataObj != null))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				return;
			}

			// Copy is offered for a file list from elsewhere while no own drag is running, and
			// also for data without a file list while an own drag is running.
			e.Effect = System.Windows.Forms.DragDropEffects.Copy;
		}



		private void exitToolStripMenuItem_Click(object sender,
			System.EventArgs e)
		{
			this.Close();
		}

		#region "Testing Only"


		/// <summary>
		/// Does nothing unless debug is set. It keeps the two item-selection delegates for later
		/// test steps. When reason is 0 it posts a TestActivate message to the central queue; when
		/// reason is 1 it moves reason to 2.
		/// </summary>
		private void TestActivate(TestAddItem _ltestAddItem, TestAddItem _rtestAddItem)
		{
			if (!debug)
				return;
			ltestAddItem = _ltestAddItem;
			rtestAddItem = _rtestAddItem;

			if (reason == 0)
			{
				CentralCommMsg cm = new CentralCommMsg(
					CMType.TestActivate);
				AmazonS3Transfer.tc.QueueMC.Produce(cm);
				return;
			}
			if (reason == 1)
			{
				reason = 2;
				return;
			}
			return;
		}


		private delegate void TestAddItem(IBaseFolder folder,
			IBaseFolderItems items, System.Collections.Generic.List<int> sel);

		/// <summary>
		/// Runs one step of a four-stage self-test chosen by testState. Calls to it are removed
		/// unless the DEBUG symbol is defined. Each stage selects items through the supplied
		/// delegates, which run on the owning control's thread. It then presses a delete, upload or
		/// sync handler and arms testTimerTick with 20 ticks.
		/// </summary>
		[Conditional("DEBUG")]
		private void Tester(TestAddItem ltestAddItem, TestAddItem rtestAddItem)
		{

			if (!debug)
				return;

			string LPATH =
				"D:\\AS3Test\\Upload";

			string RPATH = "D:\\AS3Test\\Download";

			string LBUCK = "/$/s3testing/Upload/";

			IBaseFolder fold = null;
			IBaseFolderItems items = null;

			IBaseFolder rfold = null;
			IBaseFolderItems ritems = null;

			List<int> sel = new List<int>();
			List<int> rsel = new List<int>();

			string dir = null;
			string dir2 = null;

			switch (testState)
			{
				case 0:	// Delete Local Files 

					dir = RPATH;
					if (!System.IO.Directory.Exists(dir))
						return;

					fold = new Shell32FileSystem.ShellFolder(dir);

					items = fold.Items();
					for (int i = 0; i < items.Count; i++)
					{
						sel.Add(i);
					}

					// An empty local test folder skips straight to the next stage without arming
					// the timer.
					if (items.Count == 0)
					{
						testState++;
						return;
					}
					
					localFileSystem.Invoke(ltestAddItem, new object[] { fold, 
						items, sel });

					ArrayList arr = localFileSystem.MySelectedItems;
					if (arr.Count == 0)
					{
						Info("No Selected items found : " + fold.Path);
						return;
					}
					
					localDeleteBtn_Click(null, null);

					testTimerTick = 20;


					break;

				case 1:	// Remove Remote Files

					dir2 = LBUCK;
					rfold = new S3Folder(new BucketAndKeyName(
						dir2));
					ritems = rfold.Items();
					for (int i = 0; i < ritems.Count; i++)
					{
						rsel.Add(i);
					}
					
					// Likewise, an empty remote test folder moves on to the next stage.
					if (ritems.Count == 0)
					{
						testState++;
						return;
					}
										
					s3RemoteFileSystem.Invoke(rtestAddItem, new object[] { rfold, 
						ritems, rsel });

					ArrayList arr2 = s3RemoteFileSystem.MySelectedItems;
					if (arr2.Count == 0)
						return;
					
					RemoteDeleteKey_Click(null, null);
					testTimerTick = 20;

					

					break;

				case 2:	// Upload Test

					dir = LPATH;
					if (!System.IO.Directory.Exists(dir))
					{
						Info("Directory does not exist : " + dir);
						return;
					}

					fold = new Shell32FileSystem.ShellFolder(dir);
					items = fold.Items();
					for (int i = 0; i < items.Count; i++)
					{
						sel.Add(i);
					}
					
					localFileSystem.Invoke(ltestAddItem, new object[] { fold, 
						items, sel });


					dir2 = LBUCK;
					rfold = new S3Folder(new BucketAndKeyName(
						dir2));
					
					// The remote view is pointed at the test bucket path with no item list and no
					// selection, so the upload has a target folder.
					s3RemoteFileSystem.Invoke(rtestAddItem, new object[] { rfold, 
						null, null });

					ArrayList arr3 = localFileSystem.MySelectedItems;
					if (arr3.Count == 0)
					{
						Info("No Selected items found : " + fold.Path);
						return;
					}


					LocalToRemote_Click(null, null);


					testTimerTick = 20;

					break;

				case 3:	// Sync Upload

					dir = LPATH;
					if (!System.IO.Directory.Exists(dir))
					{
						Info("Directory does not exist : " + dir);
						return;
					}

					fold = new Shell32FileSystem.ShellFolder(dir);
					IBaseFolder pf = fold.ParentFolder;
					items = pf.Items();
					
					// Have to find the index to the Directory LPATH
					int gi = 0;
					foreach (IBaseFolderItem i in items)
					{
						if (!i.IsFolder)
							continue;

						string fp = i.Path;

						if (i.Path == dir + '\\')
						{
							sel.Add(gi);
						}

						gi++;
					}

					localFileSystem.Invoke(ltestAddItem, new object[] { pf, 
						items, sel });


					dir2 = LBUCK;
					rfold = new S3Folder(new BucketAndKeyName(
						dir2));
					IBaseFolder rpf = rfold.ParentFolder;
					ritems = rpf.Items();
					
					// Have to find the index to the Directory LBUCK
					gi = 0;
					foreach (IBaseFolderItem i in ritems)
					{
						if (!i.IsFolder)
							continue;

						string fp = i.Path;

						if (i.Path == dir2)
						{
							rsel.Add(gi);
						}

						gi++;

					}


					s3RemoteFileSystem.Invoke(rtestAddItem, new object[] { 
						rpf, ritems, rsel });

					ArrayList arr4 = s3RemoteFileSystem.MySelectedItems;
					if (arr4.Count == 0)
					{
						Info("No Selected items found : " + rfold.Path);
						return;
					}
					Synch_Click(null, null);
					testTimerTick = 20;

					break;


			}
		}

		/// <summary>
		/// Advances the self-test once testTimerTick counts down from 20 to 0. Sub-state 0 presses
		/// the transfer dialog's continue action, if that dialog exists, and re-arms 20 ticks.
		/// Sub-state 1 moves to the next testState and resets the sub-state. It stops once stage 3
		/// has finished, and states outside 0 to 3 are ignored.
		/// </summary>
		[Conditional("DEBUG")]
		private void TestTimer()
		{
			if (testTimerTick > 0)
			{
				if (--testTimerTick == 0)
				{
					switch (testState)
					{
						case 0:
						case 1:
						case 2:
						case 3:
							break;

						default:
							return;
					}
					switch (testubState)
					{
						case 0:

							if (Tranny != null)
							{
								TestAction ta = new TestAction(Tranny.continueButtonAction);
								Tranny.Invoke(ta, null);
								ta = null;
							}
							testTimerTick = 20; // Can change it testState level
							testubState++;

							break;
						case 1:
							if (testState == 3)
								return;
							testState++;
							testubState = 0;
							break;
					}
				}
			}
		}

		delegate void TestAction();

		/// <summary>
		/// Returns the self-test to stage 0 and disarms the countdown. The sub-state is left as it
		/// is.
		/// </summary>
		[Conditional("DEBUG")]
		private void TestReset()
		{
			testState = 0;
			testTimerTick = 0;
		}

		[Conditional("DEBUG")]
		private void TestResetInfo(string inf)
		{
			this.Info(inf);
		}

		#endregion

		#endregion

		#region "Delegates"

		/// <summary>
		/// Delegate types for calling view and dialog methods through Invoke when the caller is not
		/// on the UI thread.
		/// </summary>
		private delegate void LocalNewFolderViewDelegate(string path);
		private delegate void LocalNewFolderViewTextDelegate(string path);
		private delegate void ReadACLDelegate(string itemPath);
		private delegate void RemoteNewFolderViewDelegate(string path);
		private delegate string RemoteTreeFolderDialogDelegate();

		#endregion


	} // class

	/// <summary>
	/// Process-wide license details held as static strings, each with a matching property. The
	/// backing fields are public as well, so they can be read or written directly. Some start as
	/// null and others as the empty string, and RegStatus starts false.
	/// </summary>
	public static class LicenseStrings
	{
		public static string installationCode;

		public static string InstallationCode
		{
			get { return installationCode; }
			set { installationCode = value; }
		}

		public static string expiry;

		public static string Expiry
		{
			get { return expiry; }
			set { expiry = value; }
		}

		public static string remainingTriaDays;

		public static string RemainingTriaDays
		{
			get { return remainingTriaDays; }
			set { remainingTriaDays = value; }
		}

		public static string usedDays;

		public static string UsedDays
		{
			get { return usedDays; }
			set { usedDays = value; }
		}

		public static string level;

		public static string Level
		{
			get { return level; }
			set { level = value; }
		}


		public static string trialLength;

		public static string TrialLength
		{
			get { return trialLength; }
			set { trialLength = value; }
		}

		public static string registeredUser;

		public static string RegisteredUser
		{
			get { return registeredUser; }
			set { registeredUser = value; }
		}

		public static string registeredDate;

		public static string RegisteredDate
		{
			get { return registeredDate; }
			set { registeredDate = value; }
		}

		public static string versionNr;

		public static string VersionNr
		{
			get { return versionNr; }
			set { versionNr = value; }
		}

		/// <summary>
		/// Registration status is the only value kept as a boolean; every other value is kept as
		/// text.
		/// </summary>
		public static bool regStatus = false;

		public static bool RegStatus
		{
			get { return regStatus; }
			set { regStatus = value; }
		}

		public static string licenseStatus;

		public static string LicenseStatus
		{
			get { return licenseStatus; }
			set { licenseStatus = value; }
		}

		public static string remainingTrialRuns = "";

		public static string RemainingTrialRuns
		{
			get { return remainingTrialRuns; }
			set { remainingTrialRuns = value; }
		}

		public static string maxCount = "";

		public static string MaxCount
		{
			get { return maxCount; }
			set { maxCount = value; }
		}


		public static string licFileType = "";

		public static string LicFileType
		{
			get { return licFileType; }
			set { licFileType = value; }
		}

		public static string licenseType = "";

		public static string LicenseType
		{
			get { return licenseType; }
			set { licenseType = value; }
		}

		public static string usedLockType = "";

		public static string UsedLockType
		{
			get { return usedLockType; }
			set { usedLockType = value; }
		}


		public static string license = "";
		public static string License
		{
			get { return license; }
			set { license = value; }
		}
	}

}
