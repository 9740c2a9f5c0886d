/*
 * Adds a three-valued check state to a Windows Forms tree node and mirrors it into the native tree
 * control's state image. Setting ThreeStateChecked stores the value. Once the tree view's window
 * exists, the node also sends TVM_SETITEMA with the state-image bits for that value, then calls
 * the owning ThreeStateThreeView with this node.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace S3Transfer.Forms
{
  public class ThreeStateTreeNode : TreeNode
  {
    private const int TVIF_HANDLE_STATE = 0x0018;
    /// <summary>
    /// Bits 12–15 hold the state-image index, so 0x1000, 0x2000 and 0x3000 select images 1, 2 and
    /// 3.
    /// </summary>
    private const int TVIS_STATEIMAGEMASK = 0xF000;
    private const int TVIS_UNCHECKED = 0x1000;
    private const int TVIS_CHECKED = 0x2000;
    private const int TVIS_INDETERMINATE = 0x3000;
    private const int TVM_SETITEMA = 0x110D;

    private ThreeState _threeStateChecked;

    public ThreeState ThreeStateChecked
    {
      get
      {
        return _threeStateChecked;
      }
      set
      {
        if (_threeStateChecked != value)
        {
          // Assigning the current value does nothing: no message is sent and no callback is made.
          SetState(value);
        }
      }
    }

    public ThreeStateTreeNode()
      : base()
    {
    }

    public ThreeStateTreeNode(string text)
      : base(text)
    {
    }

    public ThreeStateTreeNode(SerializationInfo serializationInfo, StreamingContext context)
      : base(serializationInfo, context)
    {
    }

    public ThreeStateTreeNode(string text, TreeNode[] children)
      : base(text, children)
    {
    }

    public ThreeStateTreeNode(string text, int imageIndex, int selectedImageIndex)
      : base(text, imageIndex, selectedImageIndex)
    {
    }

    public ThreeStateTreeNode(string text, int imageIndex, int selectedImageIndex, TreeNode[] children)
      : base(text, imageIndex, selectedImageIndex, children)
    {
    }

    private void SetState(ThreeState state)
    {
      _threeStateChecked = state;

      // Without a window handle only the field changes.
      if (TreeView != null && TreeView.IsHandleCreated && Handle != IntPtr.Zero)
      {
        SetInternalState(state);
      }
    }

    private void SetInternalState(ThreeState state)
    {
      ThreeStateThreeView treeView = TreeView as ThreeStateThreeView;

      if (treeView == null)
      {
        return;
      }

      NativeMethods.TVITEM tvItem = new NativeMethods.TVITEM();
      tvItem.mask = TVIF_HANDLE_STATE;
      tvItem.hItem = Handle;
      tvItem.stateMask = TVIS_STATEIMAGEMASK;

      switch (state)
      {
        case ThreeState.Unchecked:
          // tvItem.state starts at 0, so |= leaves exactly 0x1000 under the 0xF000 mask.
          tvItem.state |= TVIS_UNCHECKED;
          break;
        case ThreeState.Checked:
          tvItem.state |= TVIS_CHECKED;
          break;
        case ThreeState.Indeterminate:
          tvItem.state |= TVIS_INDETERMINATE;
          break;
        default:
          // The field was already set by SetState before this throw.
          throw new ArgumentOutOfRangeException("state");
      }

      NativeMethods.SendMessage(
        new HandleRef(TreeView, TreeView.Handle),
        TVM_SETITEMA,
        0,
        ref tvItem);

      // Runs only after the native state has been sent.
      treeView.TreeViewAfterThreeStateCheckUpdate(this);
    }
  }
}
