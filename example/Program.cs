using System;
using LorveTec.Core;

namespace LorveTec.Example
{
    /// <summary>
    /// Reads a subject's sources, its first page of news and the daily campaign, as an app would,
    /// from the servers that stubs/server/start.sh starts.
    /// </summary>
    static class Program
    {
        static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        static void Main()
        {
            string feedUrl = Setting("FEED_URL", "http://127.0.0.1:1337/api");
            string apiKey = Setting("FEED_API_KEY", "feed-key");
            string subject = Setting("SUBJECT", "tech");
            string parseUrl = Setting("PARSE_URL", "http://127.0.0.1:1337/parse");
            const string agent = "LorveTec.Example";

            // An empty list id asks for all the subject's sources.
            Console.WriteLine("Sources:");
            foreach (var source in Services.FetchSocialObject(feedUrl, apiKey, agent, subject, "").Result)
            {
                Console.WriteLine("  {0} ({1})", source.name, source.id);
            }

            Console.WriteLine("News:");
            foreach (var story in Services.FetchNews(feedUrl, apiKey, agent, subject, null, null, null, true, "10").Result)
            {
                Console.WriteLine("  {0:yyyy-MM-dd HH:mm}  {1}", story.published, story.title);
            }

            var campaign = Services.GetCampain(parseUrl, agent, Setting("PARSE_APP_ID", "lorvetec"), Setting("PARSE_REST_KEY", "rest-key")).Result;
            if (campaign.results != null)
            {
                foreach (var day in campaign.results)
                {
                    Console.WriteLine("Campaign: {0}: {1}", day.dailyCampaignTitle, day.welcomeMessage);
                }
            }
        }
    }
}
