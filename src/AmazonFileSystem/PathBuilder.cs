using System;
using BaseFileSystem;
using System.IO;
using S3Transfer.Forms;
using Debugging;

namespace AmazonFileSystem
{
    /// <summary>
    /// Builds folder and file paths for either the local Windows form (backslash) or the bucket
    /// form (forward slash), adding or removing separators as needed.
    /// </summary>
    public static class PathBuilder
    {
        public static string TypeToSlash(int intType)
        {
            // Only Ut.Shell maps to a backslash; every other type value gets the bucket slash.
            return intType == Util.Ut.Shell ? PathBuilder.WindowSlash : PathBuilder.S3Slash;
        }
        public static string OppositeSlash(string slash)
        {
            // Anything that is not the bucket slash, including null or an empty string, gives back
            // the bucket slash.
            return slash == s3Slash ? WindowSlash : S3Slash;
        }
        static string windowSlash = @"\";
        public static string WindowSlash
        {
            get { return PathBuilder.windowSlash; }
            set { PathBuilder.windowSlash = value; }
        }
        static string s3Slash = @"/";
        public static string S3Slash
        {
            get { return PathBuilder.s3Slash; }
            set { PathBuilder.s3Slash = value; }
        }

        /// <summary>
        /// Any backslash anywhere in the string makes it a Windows path. Null, empty, or no
        /// backslash gives "/", so "C:\a" gives "\" and "bucket/a" gives "/".
        /// </summary>
        public static string SlashFromString(string folder)
        {
            string slash = s3Slash;
            if (!string.IsNullOrEmpty(folder) && folder.Contains(PathBuilder.windowSlash))
            {
                slash = PathBuilder.windowSlash;
            }
            return slash;
        }

        public static string FormFileFromPath(string folder, string path)
        {
            return FormFile(folder, path, SlashFromString(folder));
        }

        public static string FormFileFromPathOpp(string folder, string path, int type)
        {
            // This uses the slash opposite to the type, so a Shell type builds a bucket path, e.g.
            // ("bucket/dir", "C:\x\f.txt", Shell) gives "bucket/dir/f.txt".
            return FormFileFromPath(folder, path, OppositeSlash(TypeToSlash(type)));
        }

        public static string FormFileFromPath(string folder, string path, int type)
        {
            return FormFileFromPath(folder, path, TypeToSlash(type));
        }

        public static string FormFileFromPath(string folder, string path, string slash)
        {
            // Path.GetFileName treats both slashes as separators, so "a/b/f.txt" and "a\b\f.txt"
            // both reduce to "f.txt".
            return FormFile(folder, Path.GetFileName(path), slash);
        }

        public static string FormFile(string folder, string file)
        {
            return FormFile(folder, file, SlashFromString(folder));
        }
        public static string FormFile(string folder, string file, int type)
        {
            return FormFile(folder, file, TypeToSlash(type));
        }

        // folder has the desired type and file may be either s3 or type
        public static string FormFile(string folder, string file, string slash)
        {
            // A null or empty folder gets no leading slash, so the result is just the file name.
            if (!string.IsNullOrEmpty(folder) && !folder.EndsWith(slash))
            {
                folder += slash;
            }
            folder += file;
            return folder;
        }

        public static string FormFolderFromPath(string folder, string path)
        {
            return FormFolder(folder, Path.GetFileName(path), SlashFromString(folder));
        }

        public static string FormFolderFromPath(string folder, string path, int type)
        {
            return FormFolder(folder, Path.GetFileName(path), TypeToSlash(type));
        }

        // assumes that if path is not of specified type of this method, no error results
        public static string FormFolderFromPath(string folder, string path, string slash)
        {
            // With a trailing slash GetFileName would return "", so the last name of the directory
            // part is taken instead: "a/b/c/" gives "c".
            if(path.EndsWith(slash))
                return FormFolder(folder, Path.GetFileName(Path.GetDirectoryName(path)), slash);

            return FormFolder(folder, Path.GetFileName(path), slash);
        }

        // the folder parameter determines the type at this point, and may be either
        public static string FormFolder(string folder, string newfolder)
        {
            return FormFolder(folder, newfolder, SlashFromString(folder));
        }
        public static string FormFolder(string folder, string newfolder, int type)
        {
            return FormFolder(folder, newfolder, TypeToSlash(type));
        }

        public static string FormFolderOpp(string folder, string newfolder, int type)
        {
            return FormFolder(folder, newfolder, OppositeSlash(TypeToSlash(type)));
        }

        // will create either type, with the correct slashes
        public static string FormFolder(string folder, string newfolder, string slash)
        {
            // start with the parent folder of this item, can be null

            // modify the folder to add a slash on if needed
            if (!string.IsNullOrEmpty(folder) && !folder.EndsWith(slash))
            {
                // A slash is only added between a non-empty folder and the new name. An empty
                // folder yields "newfolder/" with no leading slash.
                folder += slash;
            }
            folder += newfolder;

            // finish off with the standard slash at the end
            if (!folder.EndsWith(slash))
            {
                // The result always ends in the slash, e.g. ("bucket/a", "b", "/") gives
                // "bucket/a/b/". If the name already ends in the slash, no second one is added.
                folder += slash;
            }
            return folder;
        }

        public static string ParentOfFile(string file)
        {
            if(string.IsNullOrEmpty(file))
                return("");

            string slash = PathBuilder.SlashFromString(file);

            string newfolder;
            // This literal check assumes WindowSlash was not reassigned. SlashFromString uses the
            // property value.
            if (slash == @"\")
            {
                newfolder = System.IO.Path.GetDirectoryName(file) ?? file;
                // A root such as "C:\" has no parent (GetDirectoryName gives null) and stays as it
                // is. A parent that is a root already ends in a backslash, so none is added then.
                if (!newfolder.EndsWith(@"\"))
                    newfolder += @"\";
            }
            else
            {
                // GetDirectoryName returns backslashes even for bucket keys, so they are turned
                // back to "/". For example "b/x/f.txt" gives "b/x/", and a bare "f.txt" gives "/".
                newfolder = (System.IO.Path.GetDirectoryName(file) + "/").Replace("\\", "/");
            }
            return newfolder;
        }

        // remove any slash from the end of the folder, then it is a file
        public static string ParentOfFolder(string file)
        {
            if(string.IsNullOrEmpty(file))
                return("");

            string slash = PathBuilder.SlashFromString(file);
            // Only one trailing slash is removed, then the folder is treated as a file. So
            // "b/x/y/" gives "b/x/".
            if (file.EndsWith(slash))
                file = file.Substring(0, file.Length - 1);

            return ParentOfFile(file);
        }

        // return the last word in a folder or file, ignore any slash at the end
        public static string GetLastName(string file)
        {
            if (string.IsNullOrEmpty(file))
                return ("");

            string slash = PathBuilder.SlashFromString(file);

            if (file.EndsWith(slash))
                file = file.Substring(0, file.Length - 1);

            int slashPosition = file.LastIndexOf(slash);
            // When there is no slash, LastIndexOf is -1 and the whole string is returned. For
            // example "b/x/" gives "x".
            return file.Substring(slashPosition + 1);
        }
    }
}
