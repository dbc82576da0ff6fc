/*
 * Holds one Instagram post as public string fields, with the same members as the Facebook type
 * except that it has no updated_time.
 */
namespace LorveTec.Core
{
    public class Instagram
    {
        // json object of the Instagram posts
        public string name;
        public string avatar;
        public string caption;
        public string created_time;
        public string icon;
        public string id;
        public string link;
        public string message;
        public string picture;
        public string socialobject_id;
        public string h;
        public string w;
        public string r;
    }
}
