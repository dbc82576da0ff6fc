namespace LorveTec.Core
{
    /// <summary>
    /// Field names must match the backend's camelCase JSON keys.
    /// </summary>
    public class Campain
    {
        // json object for the Daily Campain
        public string dailyCampaignTitle;
        public string dailyCampaignURL;
        public string welcomeContentUrl;
        public string welcomeMessage;
    }

}
