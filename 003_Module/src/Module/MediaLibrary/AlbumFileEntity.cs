namespace Module.MediaLibrary
{
    /// <summary>
    /// A media file as the local album (BRIREREL.BRIRERELLocalAlbumController) names its fields:
    /// the same record as MediaEntity, read and written under the album's names.
    /// </summary>
    public class AlbumFileEntity : MediaEntity
    {
        public bool isPicture { get { return isPic; } set { isPic = value; } }

        public string filePath { get { return filePathAndName; } set { filePathAndName = value; } }

        public string thumbnailPath { get { return thumbnailPathAndName; } set { thumbnailPathAndName = value; } }
    }
}
