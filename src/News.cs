/*
 * Holds one news article as public fields; unlike the other post types, its publish time and
 * picture fields are typed values rather than strings.
 */
using System;

namespace LorveTec.Core
{
    public class News
    {
        // json object of details for News
        public string title;
        public string internal_link;
        public string slug;
        public string external_link;
        /// <summary>
        /// DateTime is a value type, so an unset published holds DateTime.MinValue, never null.
        /// </summary>
        public DateTime published;
        public string author;
        public string author_avatar;
        public string author_avatar_link;
        public string author_twitter_screen_name;
        public string description;
        public string image;
        public string image_credit;
        public string image_type;
        public string content;
        public string identifier;
        public string socialobject_id;
        public string source_socialobject_id;
        /// <summary>
        /// Unset numeric fields default to zero rather than null.
        /// </summary>
        public int pic_w;
        public int pic_h;
        public float pic_r;
    }
}
