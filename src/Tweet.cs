/*
 * Holds one tweet as public text fields; the System import serves only the String spelling, which
 * is the same type as string.
 */
using System;

namespace LorveTec.Core
{
    public class Tweet
    {
        // json object with the Twitter Details
        public string identifier;
        public string text;
        public string created_at;
        public string user_id;
        public string name;
        public string screen_name;
        public string profile_image_url;
        public string socialobject_id;
        public String image;
        public String h;
        public String w;
        public String r;
    }
}
