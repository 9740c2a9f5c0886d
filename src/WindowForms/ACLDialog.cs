/*
 * Reads the ACL of a bucket or key from S3 when the dialog loads, lets the user edit it, and turns
 * the rows back into an AccessControlList. The caller sets Bucket and Key before showing the
 * dialog, because OnLoad uses both for the title and the read. Each grant row keeps its ACL object
 * in its Tag, so Add and Remove only change rows, and BuildAcl rebuilds the list from the Tags.
 * Write looks the item up in its parent's listing, then blocks until the central thread has
 * handled a one-order work sheet.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AmazonFileSystem;
using BaseFileSystem;
using com.amazon.s3;
using ThreadMessagesSpace;
using Util;

namespace WindowForms
{
    /// <summary>
    /// Shows the grants of a bucket (empty Key) or key read from S3 and lets the user set an ACL:
    /// a canned ACL or a list of grants. Keep stores it in Options.OptAccessControlList, which the
    /// main window's ACL button then writes to the selected items; Write stores it and also writes
    /// it to this item.
    /// </summary>
    public class ACLDialog : Form
    {
        private static readonly string[] Permissions = { "READ", "WRITE", "READ_ACP", "WRITE_ACP", "FULL_CONTROL" };
        /// <summary>
        /// Fill selects index 0, so "none" is the canned choice until OnLoad applies a kept ACL.
        /// </summary>
        private static readonly string[] CannedAcls = { "none", "private", "public-read", "public-read-write", "authenticated-read" };

        private string bucket = "";
        private string key = "";
        /// <summary>
        /// Set by OnLoad from the ACL it reads; it stays null if the read fails, and BuildAcl
        /// copies it into the ACL either way.
        /// </summary>
        private Owner owner;

        internal Label ownerLabel = new Label();
        internal ListView grantsView = new ListView();
        internal CheckBox cannedCheck = new CheckBox();
        internal ComboBox cannedBox = new ComboBox();
        internal ComboBox granteeTypeBox = new ComboBox();
        internal TextBox granteeBox = new TextBox();
        internal ComboBox permissionBox = new ComboBox();
        internal Label statusLabel = new Label();

        public ACLDialog()
        {
            Text = "Access Control List";
            ClientSize = new System.Drawing.Size(520, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            ownerLabel.SetBounds(10, 10, 500, 20);
            grantsView.SetBounds(10, 35, 500, 170);
            grantsView.View = View.Details;
            grantsView.FullRowSelect = true;
            grantsView.Columns.Add("Grantee", 260);
            grantsView.Columns.Add("Type", 90);
            grantsView.Columns.Add("Permission", 120);

            granteeTypeBox.SetBounds(10, 215, 90, 21);
            granteeBox.SetBounds(105, 215, 190, 21);
            permissionBox.SetBounds(300, 215, 110, 21);
            // AddBtn_Click casts SelectedIndex straight back to ACL.TypeGrantee, which holds only
            // while the enum's values run 0, 1, 2 ... in declaration order.
            Fill(granteeTypeBox, Enum.GetNames(typeof(ACL.TypeGrantee)));
            Fill(permissionBox, Permissions);
            AddButton("Add", 415, 213, AddBtn_Click);
            AddButton("Remove", 415, 243, RemoveBtn_Click);

            cannedCheck.Text = "Canned ACL";
            cannedCheck.SetBounds(10, 275, 95, 21);
            cannedBox.SetBounds(105, 275, 190, 21);
            Fill(cannedBox, CannedAcls);

            statusLabel.SetBounds(10, 300, 500, 20);
            AddButton("Keep", 250, 325, KeepBtn_Click);
            AddButton("Write", 335, 325, WriteBtn_Click);
            // Cancel has no handler: its DialogResult closes the modal dialog, and CancelButton
            // gives Escape the same effect.
            Button cancelBtn = AddButton("Cancel", 420, 325, null);
            cancelBtn.DialogResult = DialogResult.Cancel;
            CancelButton = cancelBtn;

            Controls.AddRange(new Control[] { ownerLabel, grantsView, granteeTypeBox, granteeBox,
                permissionBox, cannedCheck, cannedBox, statusLabel });
        }

        /// <summary>
        /// An empty Key means the bucket itself, both for the read in OnLoad and for FindItem.
        /// </summary>
        public string Bucket
        {
            get { return bucket; }
            set { bucket = value; }
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        private static void Fill(ComboBox box, string[] values)
        {
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Items.AddRange(values);
            box.SelectedIndex = 0;
        }

        private Button AddButton(string text, int x, int y, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.SetBounds(x, y, 80, 23);
            if (click != null)
            {
                b.Click += click;
            }
            Controls.Add(b);
            return b;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // For example, bucket "photos" and key "docs/a.txt" give the title "Access Control
            // List - photos/docs/a.txt".
            Text = "Access Control List - " + bucket + (key == "" ? "" : "/" + key);
            // Starts from the ACL kept earlier; the item's own grants replace its grant list.
            AccessControlList kept = OptionsSpace.Options.OptAccessControlList;
            if (kept != null)
            {
                cannedCheck.Checked = kept.CanBtn;
                cannedBox.SelectedItem = kept.Canned;
            }
            AWSAuthConnection conn = null;
            try
            {
                // Read on the UI thread, outside any worker, so no worker schedule is given.
                conn = new AWSAuthConnection(null);
                conn.Init();
                // Both names are percent-encoded first, e.g. the key "my file.txt" is sent as
                // "my%20file.txt".
                AccessControlList acl = conn.getACL(Ut.EncodeBucketName(bucket), Ut.EncodeName(key), null);
                owner = acl.Owner;
                ownerLabel.Text = "Owner: " + (owner == null ? "" : owner.DisplayName);
                foreach (ACL grant in acl.ACLs.Values)
                {
                    AddGrantRow(grant);
                }
            }
            catch (Exception ex)
            {
                // Only a WebException is logged with the request text; on any failure the status
                // label shows the message and the dialog stays usable, so the user can still build
                // an ACL from an empty list.
                WebException webEx = ex as WebException;
                if (webEx != null)
                {
                    // conn is still null when the AWSAuthConnection constructor itself threw, so
                    // an empty request text is logged.
                    AWSExcLogProc.LogHandleWebException(webEx, conn == null ? "" : conn.LogRequest);
                }
                statusLabel.Text = "Could not read the ACL: " + ex.Message;
            }
        }

        private void AddGrantRow(ACL grant)
        {
            string grantee;
            switch (grant.GranteeType)
            {
                case ACL.TypeGrantee.Group:
                    grantee = grant.Uri;
                    break;
                case ACL.TypeGrantee.EMail:
                    grantee = grant.Email;
                    break;
                default:
                    // A grant of any other type shows its display name, or its Id when the name is
                    // empty.
                    grantee = string.IsNullOrEmpty(grant.DisplayName) ? grant.Id : grant.DisplayName;
                    break;
            }
            ListViewItem row = new ListViewItem(new string[] { grantee, grant.GranteeType.ToString(), grant.Permission });
            // BuildAcl reads the grants from the Tags, not from the text shown in the row.
            row.Tag = grant;
            grantsView.Items.Add(row);
        }

        private void AddBtn_Click(object sender, EventArgs e)
        {
            // An empty grantee field adds no row.
            if (granteeBox.Text == "")
            {
                return;
            }
            ACL grant = new ACL();
            grant.GranteeType = (ACL.TypeGrantee)granteeTypeBox.SelectedIndex;
            grant.Permission = (string)permissionBox.SelectedItem;
            switch (grant.GranteeType)
            {
                case ACL.TypeGrantee.Group:
                    grant.Uri = granteeBox.Text;
                    break;
                case ACL.TypeGrantee.EMail:
                    grant.Email = granteeBox.Text;
                    break;
                default:
                    // For any other type the text becomes the first value of a new Owner, with the
                    // second left empty.
                    grant.Owner = new Owner(granteeBox.Text, "");
                    break;
            }
            AddGrantRow(grant);
            granteeBox.Text = "";
        }

        private void RemoveBtn_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem row in grantsView.SelectedItems)
            {
                grantsView.Items.Remove(row);
            }
        }

        /// <summary>
        /// The ACL the dialog shows: the canned one when "Canned ACL" is ticked, else the grants.
        /// </summary>
        private AccessControlList BuildAcl()
        {
            AccessControlList acl = new AccessControlList();
            acl.Owner = owner;
            // The tick, the canned choice and the grant list are all stored together, whichever
            // one the tick selects.
            acl.CanBtn = cannedCheck.Checked;
            acl.Canned = (string)cannedBox.SelectedItem;
            for (int i = 0; i < grantsView.Items.Count; i++)
            {
                // The key keeps the grants in the order shown.
                acl.ACLs.Add(i.ToString("D4"), (ACL)grantsView.Items[i].Tag);
            }
            return acl;
        }

        private void KeepBtn_Click(object sender, EventArgs e)
        {
            OptionsSpace.Options.OptAccessControlList = BuildAcl();
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Keeps the ACL, then has the worker write it to this bucket or key and waits for it.
        /// </summary>
        private void WriteBtn_Click(object sender, EventArgs e)
        {
            // The ACL is stored before the lookup, so it stays kept even when the item is not
            // found and the dialog stays open.
            OptionsSpace.Options.OptAccessControlList = BuildAcl();
            IBaseFolderItem item = FindItem();
            if (item == null)
            {
                statusLabel.Text = "Not found: " + bucket + "/" + key;
                return;
            }
            List<Order> orders = new List<Order>();
            // The order writes the ACL just stored in Options; it has no destination folder.
            orders.Add(new OrdWriteAcl(item, ""));
            CentralCommMsg ccm = new CentralCommMsg(CMType.WorkSheetEditted, new WorkSheet(Operations.OpDlgWriteAcl, orders));
            ccm.Status = true;
            ccm.procAre = new AutoResetEvent(false);
            // ProduceAndWait blocks the UI thread on procAre until the central thread signals it,
            // so the dialog closes only after the order has been handled.
            Ut.Tc.QueueMC.ProduceAndWait(ccm, ccm.procAre);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The bucket or key as the remote pane lists it, found in its parent's listing.
        /// </summary>
        private IBaseFolderItem FindItem()
        {
            // For a bucket, "/$/" (the list of buckets) is searched for the bucket's name; for a
            // key, the folder holding bucket/key is searched for the key's last name.
            string parent = key == "" ? "/$/" : PathBuilder.ParentOfFile(bucket + "/" + key);
            string name = key == "" ? bucket : PathBuilder.GetLastName(key);
            // The parent is listed on the UI thread, and the first item whose name matches
            // exactly, with case counted, is returned.
            foreach (IBaseFolderItem item in new S3Folder(parent).Items())
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
