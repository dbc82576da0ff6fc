/*
 * Holds one Facebook post as public fields with no methods, checks or defaults.
 */
namespace LorveTec.Core
{
    public class Facebook
    {
        // json object with fb details
        public string name;
        public string avatar;
        public string caption;
        /// <summary>
        /// Both timestamps stay strings here, so callers must parse them before comparing or
        /// sorting.
        /// </summary>
        public string created_time;
        public string icon;
        public string id;
        public string link;
        public string message;
        public string picture;
        public string socialobject_id;
        public string updated_time;
        public string h;
        public string w;
        public string r;
    }
}
