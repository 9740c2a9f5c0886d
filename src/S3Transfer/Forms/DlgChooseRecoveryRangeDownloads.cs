/*
 * Lists download folders and shows, for each, whether its split records and its temporary file
 * could be read, so one folder can be picked or cleared away. SetList fills the rows, GetFolder
 * returns the pick only when both flags read Ok, and the Delete button removes one row's files and
 * folder. OK and Cancel only set DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Drawing;
using S3Transfer;
using AmazonFileSystem;
using com.amazon.s3;

namespace S3Transfer.Forms
{
  /// <summary>
  /// Summary description for DlgChooseRecoveryRangeDownloads.
  /// </summary>
  public class DlgChooseRecoveryRangeDownloads : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListView chooseView;
    private System.Windows.Forms.ColumnHeader folderName;
    private System.Windows.Forms.ColumnHeader fileExists;
    private System.Windows.Forms.ColumnHeader splitsExists;
    private System.Windows.Forms.Button OK;
    private System.Windows.Forms.Button Cancel;
    private System.Windows.Forms.Button delete;

    public DlgChooseRecoveryRangeDownloads()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      this.Focus();
    }
    private void OK_Click( object sender, System.EventArgs e )
    {
      this.DialogResult = DialogResult.OK;
    }
    /// <summary>
    /// Returns the selected row's folder path, or an empty string when no row is selected or either
    /// status column is not exactly "Ok"; MultiSelect is off, so at most one row can be selected.
    /// </summary>
    public string GetFolder()
    {
      if ( this.chooseView.SelectedItems.Count == 1 )
      {
        // there can be only one...
        ListViewItem item = this.chooseView.SelectedItems[ 0 ];
        if ( item.SubItems[ 1 ].Text == "Ok" && item.SubItems[ 2 ].Text == "Ok" )
        {
          return item.Name;
        }
      }
      return "";
    }
    private void Cancel_Click( object sender, System.EventArgs e )
    {
      this.DialogResult = DialogResult.Cancel;

    }
    /// <summary>
    /// Adds one row per path in dirs; the path is the row text and its Name, and Tag holds the
    /// temporary file path built from that path and the file name ReadManager gives back.
    /// </summary>
    public void SetList( string[] dirs )
    {
      string bucket = "";
      string fileName = "";
      string token = "";
      ArrayList splits = new ArrayList();
      string junk2 = "";
      string folderOk = "Ok";
      string fileOk = "Ok";
      string junk = "";
      string junk3 = "";
      RC4Space.ReadersDigest pad = new RC4Space.ReadersDigest();

      foreach ( string s in dirs )
      {
        bucket = "";
        fileName = "";
        token = "";
        splits.Clear();
        junk2 = s;
        folderOk = "Ok";
        fileOk = "Ok";
        try
        {
          // Any exception from reading the folder's records or from opening the resulting file
          // marks the temporary file Not Ok; opening the file only tests that it is there and
          // readable.
          Util.Ut.ReadManager( junk2, out bucket, out fileName, out token, out junk3, splits, pad );
          using ( FileStream inStream = System.IO.File.OpenRead( PathBuilder.FormFileFromPath( junk2, fileName, PathBuilder.WindowSlash ) ) )
          {
            long size = inStream.Length;
          }
        }
        catch ( System.Exception exce )
        {
          junk = exce.Message;
          fileOk = "Not Ok";
        }
        // An empty splits list marks the folder column Not Ok, whatever the file check found.
        if ( splits.Count < 1 )
        {
          folderOk = "Not Ok";
        }
        foreach ( com.amazon.s3.splitCell cell in splits )
        {
          if ( cell.done == 0 )
          {
            long jnk3 = cell.start;
            break;
          }
        }
        ListViewItem item = new ListViewItem( junk2, 0 );
        // Sub-item 1 sits under Splits OK and sub-item 2 under Temp File OK; their DisplayIndex
        // values put Temp File OK first on screen.
        item.SubItems.Add( folderOk );
        item.SubItems.Add( fileOk );
        item.Name = junk2;
        item.Tag = PathBuilder.FormFileFromPath( junk2, fileName, PathBuilder.WindowSlash );
        this.chooseView.Items.Add( item );
      }
    }
    private void delete_Click( object sender, System.EventArgs e )
    {
      // can delete only one at a time...
      if ( this.chooseView.SelectedItems.Count == 1 )
      {
        // there can be only one...
        ListViewItem item = this.chooseView.SelectedItems[ 0 ];
        string folder = item.Name;
        string file = ( string )item.Tag;
        try
        {
          // Each removal has its own try, so a missing temporary file or splits.txt does not stop
          // the later steps; the folder delete is non-recursive and fails if anything else is left
          // in it.
          System.IO.File.Delete( file );
        }
        catch ( System.Exception e1 )
        {
          string junknot = e1.Message;
        }
        try
        {
          System.IO.File.Delete( PathBuilder.FormFile( folder, "splits.txt", PathBuilder.WindowSlash ) );
        }
        catch ( System.Exception e2 )
        {
          string junknot = e2.Message;
        }
        try
        {
          System.IO.Directory.Delete( folder, false );
        }
        catch ( System.Exception e3 )
        {
          string junknot = e3.Message;
        }
        // After removal the next row shifts into the old index and is selected; deleting the last
        // row leaves nothing selected.
        int index = item.Index;
        this.chooseView.Items.Remove( item );
        try
        {
          if ( index < this.chooseView.Items.Count )
          {
            this.chooseView.Items[ index ].Selected = true;
          }
          this.chooseView.Select();
        }
        catch ( System.Exception e6 )
        {
          string junknot = e6.Message;
        }
      }
    }
    #region --  Windows Form Designer generated code --
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        if ( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.chooseView = new System.Windows.Forms.ListView();
      this.folderName = new System.Windows.Forms.ColumnHeader();
      this.splitsExists = new System.Windows.Forms.ColumnHeader();
      this.fileExists = new System.Windows.Forms.ColumnHeader();
      this.OK = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.delete = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // chooseView
      // 
      this.chooseView.Anchor = (( System.Windows.Forms.AnchorStyles )((((System.Windows.Forms.AnchorStyles.Top
            | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.chooseView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.folderName,
            this.splitsExists,
            this.fileExists} );
      this.chooseView.FullRowSelect = true;
      this.chooseView.GridLines = true;
      this.chooseView.Location = new System.Drawing.Point( -3, 0 );
      this.chooseView.MultiSelect = false;
      this.chooseView.Name = "chooseView";
      this.chooseView.Size = new System.Drawing.Size( 942, 247 );
      this.chooseView.TabIndex = 0;
      this.chooseView.UseCompatibleStateImageBehavior = false;
      this.chooseView.View = System.Windows.Forms.View.Details;
      // 
      // folderName
      // 
      this.folderName.Text = "Folder";
      this.folderName.Width = 800;
      // 
      // splitsExists
      // 
      this.splitsExists.DisplayIndex = 2;
      this.splitsExists.Text = "Splits OK";
      // 
      // fileExists
      // 
      this.fileExists.DisplayIndex = 1;
      this.fileExists.Text = "Temp File OK";
      // 
      // OK
      // 
      this.OK.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      this.OK.Location = new System.Drawing.Point( 277, 253 );
      this.OK.Name = "OK";
      this.OK.Size = new System.Drawing.Size( 75, 23 );
      this.OK.TabIndex = 1;
      this.OK.Text = "OK";
      this.OK.UseVisualStyleBackColor = true;
      this.OK.Click += new System.EventHandler( this.OK_Click );
      // 
      // Cancel
      // 
      this.Cancel.Anchor = (( System.Windows.Forms.AnchorStyles )((System.Windows.Forms.AnchorStyles.Bottom)));
      this.Cancel.Location = new System.Drawing.Point( 451, 253 );
      this.Cancel.Name = "Cancel";
      this.Cancel.Size = new System.Drawing.Size( 75, 23 );
      this.Cancel.TabIndex = 2;
      this.Cancel.Text = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      this.Cancel.Click += new System.EventHandler( this.Cancel_Click );
      // 
      // delete
      // 
      this.delete.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
      this.delete.Location = new System.Drawing.Point( 619, 253 );
      this.delete.Name = "delete";
      this.delete.Size = new System.Drawing.Size( 75, 23 );
      this.delete.TabIndex = 3;
      this.delete.Text = "Delete";
      this.delete.UseVisualStyleBackColor = true;
      this.delete.Click += new System.EventHandler( this.delete_Click );
      // 
      // DlgChooseRecoveryRangeDownloads
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size( 939, 287 );
      this.Controls.Add( this.delete );
      this.Controls.Add( this.Cancel );
      this.Controls.Add( this.OK );
      this.Controls.Add( this.chooseView );
      this.Name = "DlgChooseRecoveryRangeDownloads";
      this.Text = "DlgChooseRecoveryRangeDownloads";
      this.ResumeLayout( false );

    }
    #endregion
  }
}
