using System.Collections.Generic;

namespace LorveTec.Core
{
    /// <summary>
    /// Wrapper for the "results" array; it stays null if the key is absent.
    /// </summary>
    public class AppData
    {
        // json object with the Daily Campain Details
        public List<Campain> results;
    }
}
