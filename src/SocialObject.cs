namespace LorveTec.Core
{
    /// <summary>
    /// Field names must match the JSON keys for the profile.
    /// </summary>
    public class SocialObject
    {
        // json object of details for the social profile
        public string name;
        public string id;
        public string avatar;
    }
}
