// Stand-in for the PBX client library, written for this project (not the maker's code).
// Files: files kept in the store by name, scope, category and user; the content is kept as given.
using System.Collections.ObjectModel;

namespace SWConfigDataClientLib.Proxies.Files
{
    public enum FileScope
    {
        Global,
        User,
        LocalFile
    }

    public enum PreDefinedFileCategory
    {
        Scripting,
        PNQAudio,
        Skins,
        Music
    }

    public class FilesFacade
    {
        private readonly LibManager owner;

        internal FilesFacade(LibManager owner)
        {
            this.owner = owner;
        }

        // Adds the file, or replaces the content of a file with the same name, scope, category
        // and user. The flags are accepted and not used by the stand-in.
        public void AddIpPbxFile(string name, FileScope scope, PreDefinedFileCategory category, int userId,
                                 bool flag1, bool flag2, string description, bool flag3, bool flag4,
                                 string extra, byte[] data, bool flag5)
        {
            owner.CheckSignIn();
            PbxStore.AddFile(name, scope, category, userId, description, data);
        }

        // Lists the files of a scope and category whose names match the pattern ('%' any text,
        // '_' one character, case ignored). Global files are listed whatever the user id; User and
        // LocalFile files only for that user. The last flag is not used by the stand-in.
        public FileListPrimaryCollection GetFileList(string pattern, FileScope scope, PreDefinedFileCategory category,
                                                     int userId, bool flag)
        {
            owner.CheckSignIn();
            return PbxStore.GetFileList(pattern, scope, category, userId);
        }
    }

    public class FileListEntry
    {
        public string Name { get; internal set; }
    }

    public class FileListPrimaryCollection : Collection<FileListEntry>
    {
    }
}
