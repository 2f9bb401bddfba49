/*
 * Describes one device media-store entry shown by GalleryAdapter. The numeric MediaType values are
 * passed to its image loader and make videos sort before images.
 */
namespace BelteLor.Adapters
{
    public partial class GalleryAdapter
    {
        public class MediaDetails
        {
            public int Id { get; set; } 
            public string Path { get; set; }
            public string ThumbPath { get; set; }
            public long DateTaken { get; set; }
            public string Duration { get; set; }
            public MediaType Type { get; set; }
            public bool IsSelected { get; set; }

            public enum MediaType
            {
                Images = 1,
                Video = 2
            }
        }
    }
}
