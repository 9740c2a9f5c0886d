/*
 * Translates command names received as strings into the Command enum through a lookup table that
 * the static constructor fills once.
 */
using System;
using System.Collections.Generic;

namespace PipeServer
{
internal static class CommandEnum
{
    public enum Command
    {
        cmdError, cmdList, cmdPCToS3, cmdS3ToPC, cmdS3ToS3, cmdMkDir, cmdDelete, cmdReadAcl, cmdSetAcl,
        cmdExternalBuckets, cmdSynch, cmdCloudFront, cmdDisplay, cmdRemoteTreeFolderName,
        cmdDlgNewFolderName, cmdLast
    }

    private static Dictionary<String, Command> StrToCmd;
    /// <summary>
    /// The table's wire names do not always match the enum names: "S3MkDir" maps to cmdMkDir and
    /// "S3WriteACL" maps to cmdSetAcl.
    /// </summary>
    static CommandEnum()
    {
        StrToCmd = new Dictionary<String, Command>();
        StrToCmd.Add("Error", Command.cmdError);
        StrToCmd.Add("List", Command.cmdList);
        StrToCmd.Add("PCToS3", Command.cmdPCToS3);
        StrToCmd.Add("S3ToPC", Command.cmdS3ToPC);
        StrToCmd.Add("S3ToS3", Command.cmdS3ToS3);
        StrToCmd.Add("S3MkDir", Command.cmdMkDir);
        StrToCmd.Add("S3Delete", Command.cmdDelete);
        StrToCmd.Add("S3ReadACL", Command.cmdReadAcl);
        StrToCmd.Add("S3WriteACL", Command.cmdSetAcl);
        StrToCmd.Add("S3ExternalBuckets", Command.cmdExternalBuckets);
        StrToCmd.Add("S3Synch", Command.cmdSynch);
        StrToCmd.Add("S3CloudFront", Command.cmdCloudFront);
        StrToCmd.Add("S3Display", Command.cmdDisplay);
        StrToCmd.Add("S3RemoteTreeFolderName", Command.cmdRemoteTreeFolderName);
        StrToCmd.Add("S3DlgNewFolderName", Command.cmdDlgNewFolderName);
        StrToCmd.Add("Last", Command.cmdLast);
    }

    public static Command StringToCommand(string str)
    {
        // The lookup is exact and case-sensitive, so an unknown name throws KeyNotFoundException
        // and null throws ArgumentNullException; both are caught here, and the caller gets
        // cmdError.
        try
        {
            return StrToCmd[str];
        }
        catch
        {
            return Command.cmdError;
        }
    }

}
}
