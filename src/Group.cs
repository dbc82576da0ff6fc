namespace LorveTec.Core
{
    /// <summary>
    /// Field names must match the JSON keys for Groups.
    /// </summary>
    public class Group
    {
        // json object of details for Groups
        public string name;
        public string description;
    }
}
