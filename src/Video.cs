/*
 * Holds one YouTube video entry as public string fields, including its publish and update times,
 * which callers must parse themselves.
 */
namespace LorveTec.Core
{
    public class Video
    {
        // json object of youtube video details
        public string article;
        public string author;
        public string avatar;
        public string content;
        public string id;
        public string image;
        /// <summary>
        /// Mobile and standard links are kept side by side; nothing here chooses between them.
        /// </summary>
        public string mobilevideolink;
        public string published;
        public string socialobject_id;
        public string title;
        public string updated;
        public string video_id;
        public string videolink;
        public string youtube_id;
        public string h;
        public string w;
        public string r;
    }
}
