/*
 * Formats debug trace lines and can hand text to an external viewer window titled QMonitor. Each
 * trace method first asks WantIt whether the wo/royalty pair should be logged. OutIt then writes a
 * fixed header into a StringWriter, the method appends its own text, and the object variants add a
 * field dump built in a StringBuilder. Display ends a writer with a NUL and sends its text through
 * WM_COPYDATA using the User32 imports at the top. Every trace method except bugBool is marked
 * Conditional("DEBUG"), so calls to them are dropped from builds without that symbol.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Text;
using Util;
using ThreadMessagesSpace;


namespace Debugging
{
  /// <summary>
  /// Has no instance state; each call stands alone.
  /// </summary>
  public class Bug
  {
    #region Debug Routine for QMonitor
    //-------------------------------------------------------------------------------------
    // Declaration for structure, Window Messages & Functions
    // to provide runtime Debugging through QMonitor

    public const int WM_USER = 0x0400;
    /// <summary>
    /// WM_COPYDATA passes a block of bytes to a window in another process; the system copies the
    /// buffer, and the receiver may read it only while handling the message.
    /// </summary>
    public const int WM_COPYDATA = 0x004A;
    public const int WM_LBUTTONDOWN = 0x201; // left button pressed...
    public const int WM_LBUTTONUP = 0x202; // left button released...

    /// Structure for WM_COPYDATA
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// IntPtr matches the pointer-sized native field, so the struct layout holds on both 32-bit
        /// and 64-bit processes.
        /// </summary>
        public IntPtr dwData;
        public int cbData;
        /// <summary>
        /// Marshalled as a NUL-terminated ANSI buffer whose address is placed in the native struct.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }

    /// <summary>
    /// A null class name matches any window class; a zero handle comes back when no top-level
    /// window has that title.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

    /// <summary>
    /// Passing the struct by ref gives lParam its address, which is what WM_COPYDATA expects.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern int SendMessage(
        IntPtr hWnd, // handle to destination window
        int Msg, // message
        int wParam, // first message parameter
        ref COPYDATASTRUCT lParam // second message parameter
        ); 

    /// <summary>
    /// Overload for messages whose lParam is a plain value.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern int SendMessage(
        IntPtr hWnd, // handle to destination window
        int Msg, // message
        int wParam, // first message parameter
        int lParam // second message parameter
        ); 
    //-------------------------------------------------------------------------------------------

    #endregion
    [Conditional("DEBUG")]
    public void InternalBug(ref StringWriter sw, int wo, int royalty, int line, string s)
    {
      // Writes into the caller's writer, so the caller can gather several entries before passing
      // the writer on.
      if (WantIt(wo, royalty))
      {
        OutIt(ref sw, wo, royalty, line).Write(s);
      }
    }

    [Conditional("DEBUG")]
    void Display(ref StringWriter sw)
    {
      // The NUL goes into the text itself. StringWriter.ToString still returns the contents after
      // Close.
      sw.Write((char)0);
      sw.Close();
      // Retrieve Buffer from Message Envelope ..
      String s = sw.ToString();
      IntPtr windowHandle = FindWindow(null, "QMonitor"); // Get handle of QMonitor

      // lpData goes out in the default (ANSI) code page, so the text takes its round trip
      // through that code page and temp holds the bytes the receiver gets.
      Byte[] temp = Encoding.Default.GetBytes(s); 
      String s1 = Encoding.Default.GetString(temp);

      temp = Encoding.Default.GetBytes(s1);

      COPYDATASTRUCT cds; // structure defined above...
      // Setup contents for buffer
      cds.dwData = (IntPtr)1;
      cds.lpData = s1;
      // cbData is the byte length of s1, its NUL included, within the marshalled buffer (which
      // adds one more NUL). For "ab" plus the NUL it is 3.
      cds.cbData = temp.Length;
      // SendMessage blocks until the receiver has handled the message, so the marshalled buffer
      // stays valid for the whole transfer; the result is ignored.
      SendMessage(windowHandle, WM_COPYDATA, 0, ref cds);
    }

    [Conditional("DEBUG")]
    public void bug(int line, int wo, int royal, string s)
    {
      if (WantIt(wo, royal))
      {
        StringWriter sw = new StringWriter();
        // Same as buggy apart from argument order: bug takes line first, buggy takes it third.
        OutIt(ref sw, wo, royal, line).Write(s);
      }
    }

    [Conditional("DEBUG")]
    public void buggy(int wo, int royal, int line, string s)
    {
      if (WantIt(wo, royal))
      {
        StringWriter sw = new StringWriter();
        OutIt(ref sw, wo, royal, line).Write(s);
      }
    }

    private bool WantIt(int wo, int Royalty)
    {
      // Any Royalty above sum is rejected.
      int sum = 5200;
      // flows[0] picks a match mode: 1 requires an exact match of wo, 2 accepts an entry within 20
      // of wo. The entries after it form a list ended by 0. With -1 the list is skipped.
      int[] flows = { -1, 480, 240, 3000, 80, 0 };

      if (Royalty != 0)
      {
        // Royalty 6000 returns false; 5200 or 0 falls through to true.
        if (sum < Royalty) return false;
        if (flows[0] != -1)
        {
          int ix = 1;

          // flows[ix] is tested first, so the 0 at index 5 ends the loop before ix could pass the
          // array bounds.
          while (flows[ix] != 0 && ix < 10)
          {
            switch (flows[0])
            {
              case 1:
                if (flows[ix++] == wo) return true;
                break;
              case 2:
                // wo 250 against entry 240: 240 lies in 230..270, so it matches.
                if ((flows[ix] >= (wo - 20)) && (flows[ix] <= (wo + 20))) return true;
                ix++;
                break;
            }
          }
          return false;
        }
      }

      return true;
    }

    private StringWriter OutIt(ref StringWriter sw, int wo, int Royalty, int line)
    {
      sw.Write("SSTP ln: ");
      sw.Write(line);
      sw.Write(": ");
      sw.Write("wo= ");
      sw.Write(wo);
      sw.Write(" / ");
      sw.Write(Royalty);
      sw.Write("  ");
      return sw;
    }

    [Conditional("DEBUG")]
    public void bugCentralMsg(int line, int wo, int royal, int rare, string s, ThreadMessagesSpace.CentralCommMsg com)
    {
      if (WantIt(wo, royal) == false)
      {
        return;
      }
      StringBuilder sb = new StringBuilder(2000);
      sb.Append(" ID: " + com.id);
      // com and com.debugInfo must be non-null here; only procAre, Input, output and WorkSheet are
      // null-checked.
      sb.Append(" ln: " + com.debugInfo.lineNo.ToString() + " fn: " + com.debugInfo.srcFile);
      sb.Append(" cmType: " + com.cmType.ToString());
      sb.Append(" wsType: " + com.WsType.ToString());
      sb.Append(" ewType: " + com.EwType.ToString());
      sb.Append(" status: " + com.Status);
      sb.Append(" procAre: " + ((com.procAre == null) ? "No" : "Yes"));
      // A rare value below 20 adds the input and output flags.
      if (rare < 20)
      {
        sb.Append(" input: " + ((com.Input == null) ? "null" : "set"));
        sb.Append(" output: " + ((com.output == null) ? "null" : "set"));
      }
      sb.Append(" abort: " + com.abort.ToString());
      sb.Append(" invokeCommand: " + com.invokeCommand.ToString());
      sb.Append(" CTX op: " + com.Ctx.Op.ToString());
      if (com.WorkSheet != null)
      {
        sb.Append(" WS OP: " + com.WorkSheet.op);
        sb.Append(" com: " + ((com.WorkSheet.com == null) ? "No" : "Yes"));
      }

      StringWriter sw = new StringWriter();
      OutIt(ref sw, wo, royal, line).Write(s);
      sw.Write(sb.ToString());
    }

    [Conditional("DEBUG")]
    public void bugOrder(int line, int wo, int royal, int rarity, string s, ThreadMessagesSpace.Order ord)
    {
      if (WantIt(wo, royal) == false)
      {
        return;
      }
      StringBuilder sb = new StringBuilder(2000);
      sb.Append(" ID: " + ord.id);
      sb.Append(" op: " + ord.Op);
      sb.Append(" fop: " + ord.Fop);
      sb.Append(" status: " + ord.Status);
      // A rarity below 20 adds the detail fields here and in the two similar blocks below.
      if (rarity < 20)
      {
        sb.Append(" eventStopIndex: " + ord.EventStopIndex);
        sb.Append(" error: " + ord.Error);
        sb.Append(" keyIndex: " + ord.KeyIndex);
      }

      sb.Append(" from: " + ord.From);

      if (rarity < 20)
      {
        sb.Append(" dtDisplay: " + ord.DtDisplay);
        sb.Append(" size: " + ord.Size);
      }

      sb.Append(" destFolder: " + ord.DestFolder);
      // ord.Buck must be non-null, unlike SrcItem, which is checked.
      sb.Append(" buck: " + ord.Buck.NameS3);

      sb.Append(" localFileName: " + ord.LocalFileName);

      if (rarity < 20)
      {
        sb.Append(" intTypeSrc: " + ord.IntTypeSrc);
        sb.Append(" remoteFolderChanged: " + ord.RemoteFolderChanged);
        sb.Append(" bFolder: " + ord.BFolder);
        sb.Append(" s3p : " + ord.S3p);
      }

      if (ord.SrcItem != null)
      {
        sb.Append(" srcItem : " + ord.SrcItem.Path);
      }

      StringWriter sw = new StringWriter();
      OutIt(ref sw, wo, royal, line).Write(s);
      sw.Write(sb.ToString());
    }

    [Conditional("DEBUG")]
    public void bugInt(int line, int wo, int royal, int rarity, string s, int val)
    {
      if (WantIt(wo, royal) == false)
      {
        return;
      }
      StringBuilder sb = new StringBuilder(2000);
      // The value follows " : ", for example " : 42".
      sb.Append(" : " + val);

      StringWriter sw = new StringWriter();
      OutIt(ref sw, wo, royal, line).Write(s);
      sw.Write(sb.ToString());
    }

    /// <summary>
    /// Lacks Conditional("DEBUG"), so its calls stay in every build.
    /// </summary>
    public void bugBool(int line, int wo, int royal, int rarity, string s, bool val)
    {
      if (WantIt(wo, royal) == false)
      {
        return;
      }
      StringBuilder sb = new StringBuilder(2000);
      sb.Append(" : " + val);

      StringWriter sw = new StringWriter();
      OutIt(ref sw, wo, royal, line).Write(s);
      sw.Write(sb.ToString());
    }
  }
}
