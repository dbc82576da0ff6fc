/*
 * Checks the campaign load and the analytics call of Services against the Parse Server at
 * PARSE_URL, using the Settings shared with FeedTests. The analytics test reads its own event back
 * through the Parse REST API with a separate HttpClient, so it checks what the server stored, not
 * what Services returns.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LorveTec.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorveTec.Core.Tests
{
    /// <summary>
    /// The campaign and analytics jobs, against the Parse Server started from stubs/server.
    /// </summary>
    public class ParseTests
    {
        [Fact]
        public async Task LoadsTheDailyCampaign()
        {
            var data = await Services.GetCampain(Settings.ParseUrl, Settings.UserAgent, Settings.ParseAppId, Settings.ParseRestKey);

            var campaign = Assert.Single(data.results);
            Assert.Equal("Gadget week", campaign.dailyCampaignTitle);
            Assert.Equal("http://campaign.example/gadget-week", campaign.dailyCampaignURL);
            Assert.Equal("http://campaign.example/welcome", campaign.welcomeContentUrl);
            Assert.Equal("Welcome! This week is all about gadgets.", campaign.welcomeMessage);
        }

        [Fact]
        public async Task AWrongRestKeyGivesNoResults()
        {
            var data = await Services.GetCampain(Settings.ParseUrl, Settings.UserAgent, Settings.ParseAppId, "wrong-key");

            // A rejected REST key is expected to leave results null rather than throw, which is
            // why the example program checks results before looping.
            Assert.Null(data.results);
        }

        [Fact]
        public async Task SendsAnAnalyticsEvent()
        {
            // The Guid in the "N" format, 32 hex digits with no hyphens, makes the name unique to
            // this run, so the query below finds exactly one event even if earlier runs saved
            // others.
            string name = "Opened" + Guid.NewGuid().ToString("N");

            await Services.TrackEventAsync(name, Settings.ParseAppId, Settings.ParseRestKey, "{\"dimensions\":{\"screen\":\"news\"}}", Settings.ParseUrl);

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("X-Parse-Application-Id", Settings.ParseAppId);
                client.DefaultRequestHeaders.Add("X-Parse-Master-Key", Settings.ParseMasterKey);
                // The where parameter is a JSON object matching on the event name, escaped for the
                // query string.
                string where = Uri.EscapeDataString(new JObject { ["name"] = name }.ToString());
                var found = JObject.Parse(await client.GetStringAsync(Settings.ParseUrl + "/classes/AnalyticsEvent?where=" + where));
                var saved = Assert.Single((JArray)found["results"]);
                // The dimensions sent as the event's JSON are expected back under body.
                Assert.Equal("news", (string)saved["body"]["dimensions"]["screen"]);
            }
        }
    }
}
