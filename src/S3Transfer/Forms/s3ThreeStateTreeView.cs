namespace S3Transfer.Forms
{
  using System;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using System.Drawing;

  public class ThreeStateThreeView : TreeView
  {

    private const int WM_SETCURSOR = 0x0020;

    /// <summary>
    /// Load the three-state images into the tree's image list.
    /// </summary>
    private ImageList _imageList;
    private bool bCurse = false;

    /// <summary>
    /// base.WndProc runs first, so the wait cursor set here replaces the one the control chose for
    /// WM_SETCURSOR.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      base.WndProc( ref m );
      if ( m.Msg != WM_SETCURSOR )
      {
        return;
      }
      if ( bCurse == true )
      {
        Cursor.Current = Cursors.WaitCursor;
      }
    }
    /// <summary>
    /// While true, the tree shows the wait cursor whenever Windows asks it to set the cursor.
    /// </summary>
    public void WaitCurse( bool locks )
    {
      bCurse = locks;
    }

    public ThreeStateThreeView()
      : base()
    { // ctor
      // Ensure tree has the extra checkbox state flexibility.
      this.CheckBoxes = true;

      // Create the image list of the three states.
      // Please set the image size here.
      this._imageList = new ImageList();
      // Images are scaled to this size. Their position in the list is the state image index the
      // tree uses, and Color.White pixels become transparent.
      this._imageList.ImageSize = new Size( 16, 16 );

      // Please put the three state images with the order of:
      // 1. Checked. 2.Half checked. 3.Unchecked
      this._imageList.Images.Add( global::S3Transfer.Properties.Resources.Checked0, Color.White );
      this._imageList.Images.Add( global::S3Transfer.Properties.Resources.Checked1, Color.White );
      this._imageList.Images.Add( global::S3Transfer.Properties.Resources.Checked2, Color.White );
      this._imageList.Images.Add( global::S3Transfer.Properties.Resources.Checked3, Color.White );

    } // ctor

    protected override void OnHandleCreated( EventArgs e )
    {
      // This runs again whenever the handle is recreated, so the state image list is reattached
      // each time; the message needs a live handle.
      base.OnHandleCreated( e );

      // Set the state image to the tree view.
      // Must refer to http://msdn.microsoft.com/en-us/library/windows/desktop/bb761001(v=VS.85).aspx
      // http://msdn.microsoft.com/en-us/library/windows/desktop/bb761382(v=VS.85).aspx and
      // http://www.pinvoke.net/default.aspx/Constants/TVS.html
      NativeMethods.SendMessage( new HandleRef( this, Handle ), 0x1100 + 9/*TVM_SETIMAGELIST*/, 0x2/*TVSIL_STATE*/, this._imageList.Handle.ToInt32() );

    }

    // Node whose checked condition has changed.
    // Does not get called when the user checkes a node - change state is silent, so we get called
    // from an overriden set function for the 3-state node...
    internal void TreeViewAfterThreeStateCheckUpdate( ThreeStateTreeNode node )
    {
      // Called by the node rather than by a native notification; raises AfterThreeStateCheck with
      // the node's current state.
      ThreeStateCheckedEventArgs ecea = new ThreeStateCheckedEventArgs( node, node.ThreeStateChecked );
      // Do any adjustments to the raiser node when the checkbox of normal nodes is changed:
      this.OnAfterThreeStateCheck( ecea );
    }

    protected override void OnAfterCheck( TreeViewEventArgs e )
    {
      base.OnAfterCheck( e );
      // Plain TreeNode items are ignored.
      ThreeStateTreeNode node = e.Node as ThreeStateTreeNode;
      // Node exists and was made checked or was made unchecked.
      if ( node == null )
      {
        return;
      }
      // A checkbox click yields only checked or unchecked, so the half state can come only from
      // code.
      if ( e.Node.Checked )
      {
        node.ThreeStateChecked = ThreeState.Checked;
      }
      else
      {
        node.ThreeStateChecked = ThreeState.Unchecked;
      }
    }

    /// <summary>
    /// Subscribers run only through this method, so an override must call the base to keep them
    /// notified.
    /// </summary>
    protected virtual void OnAfterThreeStateCheck( ThreeStateCheckedEventArgs e )
    {
      if ( this.AfterThreeStateCheck != null )
      {
        this.AfterThreeStateCheck( this, e );
      }
    }

    public event EventHandler<ThreeStateCheckedEventArgs> AfterThreeStateCheck;


  } // class

  public class ThreeStateCheckedEventArgs : TreeViewEventArgs
  {
    // Public properties:

    // New image index of the three-state checkbox.
    private ThreeState _threeStateChecked;

    public ThreeState ThreeStateChecked
    {
      get
      {
        return this._threeStateChecked;
      }
    }

    // Associated three-state tree node for this event.
    private ThreeStateTreeNode _node;

    /// <summary>
    /// Hides the base Node with the typed node; the base property holds the same node through
    /// base(node).
    /// </summary>
    new public ThreeStateTreeNode Node
    {
      get
      {
        return this._node;
      }
    }

    // This class has not added public method(s). 

    // Constructor of this class:
    public ThreeStateCheckedEventArgs( ThreeStateTreeNode node, ThreeState threeStateChecked )
      : base( node )
    {
      this._node = node;
      this._threeStateChecked = threeStateChecked;
    }
  } // class
} // namespace
