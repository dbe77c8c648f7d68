namespace PhotoSync
{
    /// <summary>
    /// Asks for the title of a new PhotoKit album or folder. albumTitle holds the title after
    /// Create and is empty, never null, on cancel.
    /// </summary>
    public class CreateNewAlbumTitle : CreateNewAlbum
    {
        public CreateNewAlbumTitle(bool isAlbum, string lastParentDirectory)
            : base(isAlbum ? Strings.NewAlbumTitle : Strings.NewFolderTitle,
                   isAlbum ? Strings.NewAlbumDescription : Strings.NewFolderDescription, lastParentDirectory)
        {
        }

        public string albumTitle
        {
            get { return albumname; }
        }
    }
}
