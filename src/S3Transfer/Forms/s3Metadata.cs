/*
 * Keeps static, process-wide sorted lists of metadata names and values to change, add and remove,
 * plus a small name and error holder. Every reader and writer of ChangeMetaDataClass shares the
 * same four lists, and a setter swaps in a whole new list rather than editing the current one.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;

namespace S3Transfer.Forms
{
  static public class ChangeMetaDataClass
  {
    /// <summary>
    /// SortedList keeps keys in order, so walking any of these lists follows key order.
    /// </summary>
    static public SortedList<string, string> ChangeMeta
    {
      get
      {
        return ChangeMetaDataClass.changeMeta;
      }
      set
      {
        ChangeMetaDataClass.changeMeta = value;
      }
    }

    static public SortedList<string, string> AddMeta
    {
      get
      {
        return ChangeMetaDataClass.addMeta;
      }
      set
      {
        ChangeMetaDataClass.addMeta = value;
      }
    }

    static public SortedList<string, string> RemMeta
    {
      get
      {
        return ChangeMetaDataClass.remMeta;
      }
      set
      {
        ChangeMetaDataClass.remMeta = value;
      }
    }

    static public SortedList<string, string> RemStandardMeta
    {
      get
      {
        return ChangeMetaDataClass.remStdMeta;
      }
      set
      {
        ChangeMetaDataClass.remStdMeta = value;
      }
    }

    // A list of all changes to be propagated across back end...
    static private SortedList<string, string> addMeta = new SortedList<string, string>();

    static private SortedList<string, string> remMeta = new SortedList<string, string>();

    static private SortedList<string, string> remStdMeta = new SortedList<string, string>();

    static private SortedList<string, string> changeMeta = new SortedList<string, string>();
  }


  /// <summary>
  /// Carries a name and an error message, both starting as empty strings rather than null.
  /// </summary>
  public class SimpleDialogue
  {
    public string name = "";
    public string error = "";

    public SimpleDialogue()
    {
    }
  }
}
