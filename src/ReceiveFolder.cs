using System;
using System.Collections.Generic;

namespace PhotoSync
{
    /// <summary>
    /// A folder that receives photos from the phone. The receive grid generates its columns from
    /// the public properties in this order (active, title, path, uuid), and the settings store the
    /// list as XML. A new folder gets its own uuid, which the phone names as its target album.
    /// </summary>
    public class ReceiveFolder
    {
        public bool active { get; set; }
        public string title { get; set; }
        public string path { get; set; }
        public string uuid { get; set; }

        public ReceiveFolder()
        {
            uuid = Guid.NewGuid().ToString();
        }
    }

    public class ReceiveFoldersDataSource : List<ReceiveFolder>
    {
        /// <summary>The active folder, or null when none is active.</summary>
        public ReceiveFolder getActiveFolder()
        {
            return Find(folder => folder.active);
        }

        /// <summary>The folder with this uuid, or null.</summary>
        public ReceiveFolder folderForUuid(string uuid)
        {
            return Find(folder => folder.uuid == uuid);
        }

        /// <summary>Points every folder at oldPath to newPath.</summary>
        public void changeFolderWithFolder(string oldPath, string newPath)
        {
            foreach (ReceiveFolder folder in this)
            {
                if (folder.path == oldPath)
                {
                    folder.path = newPath;
                }
            }
        }
    }
}
