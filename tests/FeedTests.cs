/*
 * Runs the feed calls of Services against the server at FEED_URL and checks, field by field, the
 * lists, sources, news, posts and videos it returns. Settings holds the addresses and keys that
 * both this class and ParseTests read, each taken once from the environment. Several tests also
 * read Services.refresh and Services.more after a call, so they rely on the last paged fetch
 * having set them; the featured fetches are expected to leave them alone. The last two tests
 * expect failures to come back as empty lists, not exceptions.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LorveTec.Core;
using Xunit;

// Services keeps refresh and more in shared static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorveTec.Core.Tests
{
    /// <summary>
    /// The servers' addresses and keys, from the environment, with the start script's defaults.
    /// </summary>
    static class Settings
    {
        public static readonly string FeedUrl = Get("FEED_URL", "http://127.0.0.1:1337/api");
        public static readonly string FeedApiKey = Get("FEED_API_KEY", "feed-key");
        public static readonly string ParseUrl = Get("PARSE_URL", "http://127.0.0.1:1337/parse");
        public static readonly string ParseAppId = Get("PARSE_APP_ID", "lorvetec");
        public static readonly string ParseRestKey = Get("PARSE_REST_KEY", "rest-key");
        public static readonly string ParseMasterKey = Get("PARSE_MASTER_KEY", "master-key");
        public const string UserAgent = "LorveTec.Core.Tests";

        /// <summary>
        /// Only an unset variable falls back, because ?? tests for null; a variable set to an empty
        /// string is used as it is.
        /// </summary>
        static string Get(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }
    }

    /// <summary>
    /// The feed jobs, against the feed backend's stand-in in stubs/server.
    /// </summary>
    public class FeedTests
    {
        static readonly string Url = Settings.FeedUrl;
        static readonly string Key = Settings.FeedApiKey;
        const string Agent = Settings.UserAgent;

        [Fact]
        public async Task ListsTheListsOfAGroup()
        {
            var lists = await Services.FetchListInGroup(Url, Key, Agent, "tech", "gadgets", false);

            // Assert.Equal over sequences compares element by element, so the order the server
            // returns matters too.
            Assert.Equal(new[] { "Phones", "Laptops" }, lists.Select(l => l.name));
            Assert.Equal("Phone makers and reviewers", lists[0].description);
        }

        [Fact]
        public async Task ListsSourcesByBareListIdAndByGroup()
        {
            var byList = await Services.FetchSocialObject(Url, Key, Agent, "tech", "7");
            // A list id of the form group=science asks for a group's sources instead of one
            // list's.
            var byGroup = await Services.FetchSocialObject(Url, Key, Agent, "tech", "group=science");

            Assert.Equal(new[] { "Circuit Weekly", "Pocket Review" }, byList.Select(s => s.name));
            Assert.Equal("102", byList[0].id);
            Assert.Equal("http://img.example/avatars/circuit.png", byList[0].avatar);
            Assert.Equal(new[] { "103" }, byGroup.Select(s => s.id));
        }

        [Fact]
        public async Task ReadsAPageOfNewsOlderThanBeforeId()
        {
            // With beforeId "1005" and a count of "2", the page is expected to hold the two
            // stories older than 1005 that the server gives for gadgets: 1004, then 1002.
            var news = await Services.FetchNews(Url, Key, Agent, "tech", "gadgets", null, "1005", true, "2");

            Assert.Equal(new[] { "1004", "1002" }, news.Select(n => n.identifier));
            Assert.Equal(new DateTime(2025, 12, 9, 17, 6, 40), news[0].published);
            Assert.Equal("/news/1004", news[0].internal_link);
            Assert.Equal(900, news[0].pic_w);
            Assert.Equal(600, news[0].pic_h);
            // 1.5 is the ratio of the 900 by 600 picture checked just above.
            Assert.Equal(1.5f, news[0].pic_r);
            // The refresh flag passed as true and the beforeId "1005" are expected to stay in the
            // shared fields after the call.
            Assert.True(Services.refresh);
            Assert.Equal("1005", Services.more);
        }

        [Fact]
        public async Task ReadsNewsOfOneListWhenFilterAndGroupAreBothGiven()
        {
            var news = await Services.FetchNews(Url, Key, Agent, "tech", "science", "8", null, false, null);

            Assert.Equal(new[] { "1005", "1002" }, news.Select(n => n.identifier));
            // With refresh false and no beforeId, the shared fields are expected to read false and
            // null, so this test does not depend on what an earlier test left there.
            Assert.False(Services.refresh);
            Assert.Null(Services.more);
        }

        [Fact]
        public async Task ReadsTweetsPagedAndFeatured()
        {
            var paged = await Services.FetchTwiter(Url, Key, Agent, "tech", "gadgets", null, "2004", true);
            var featured = await Services.FetchTwiterFeatured(Url, Key, Agent, "tech", "science");

            Assert.Equal(new[] { "2002", "2001" }, paged.Select(t => t.identifier));
            // A tweet without a picture is expected to carry an empty image and a null ratio
            // rather than fail to parse.
            Assert.Equal("", paged[0].image);
            Assert.Null(paged[0].r);
            Assert.Equal("http://img.example/tweets/2001.jpg", paged[1].image);
            Assert.Equal("1024", paged[1].w);
            Assert.Equal("512", paged[1].h);
            // "2" is 1024 divided by 512; tweet sizes and ratios arrive as strings, unlike the
            // numeric fields of news.
            Assert.Equal("2", paged[1].r);
            Assert.Equal("2003", Assert.Single(featured).identifier);
            Assert.Equal("apogee", featured[0].screen_name);
            // The featured fetch leaves the paged fetch's state alone.
            Assert.True(Services.refresh);
            Assert.Equal("2004", Services.more);
        }

        [Fact]
        public async Task ReadsFacebookPostsWithTheirAuthorFromFrom()
        {
            // Here the list id "8" is given without a group.
            var paged = await Services.FetchFacebook(Url, Key, Agent, "tech", null, "8", null, false);
            var featured = await Services.FetchFacebookFeatured(Url, Key, Agent, "tech", "gadgets");

            var post = Assert.Single(paged);
            Assert.Equal("3002", post.id);
            // The name and avatar belong to the post's author, not to the post itself.
            Assert.Equal("Circuit Weekly", post.name);
            Assert.Equal("http://img.example/fb/circuit.png", post.avatar);
            Assert.Equal("2", post.r);
            Assert.Equal(new[] { "3002", "3001" }, featured.Select(f => f.id));
        }

        [Fact]
        public async Task ReadsInstagramPostsWithTheirPicture()
        {
            var paged = await Services.FetchInstagram(Url, Key, Agent, "tech", "gadgets", null, "4003", false);
            var featured = await Services.FetchInstagramFeatured(Url, Key, Agent, "tech", "science");

            var post = Assert.Single(paged);
            Assert.Equal("Pocket Review", post.name);
            Assert.Equal("http://img.example/ig/pocket.png", post.avatar);
            Assert.Equal("http://img.example/ig/4001.jpg", post.picture);
            Assert.Equal("640", post.w);
            Assert.Equal("640", post.h);
            Assert.Equal("4002", Assert.Single(featured).id);
        }

        [Fact]
        public async Task ReadsVideosPagedAndFeatured()
        {
            var paged = await Services.FetchVideo(Url, Key, Agent, "tech", "gadgets", null, null, true);
            var featured = await Services.FetchVideoFeatured(Url, Key, Agent, "tech", "science");

            Assert.Equal(new[] { "5003", "5001" }, paged.Select(v => v.id));
            Assert.Equal("The battery loop", paged[0].title);
            Assert.Equal("http://video.example/watch?v=loop3", paged[0].videolink);
            Assert.Equal("1.78", paged[0].r);
            Assert.Equal("probe2", Assert.Single(featured).youtube_id);
        }

        [Fact]
        public async Task SendsASuggestionOnlyWithASource()
        {
            // Only the first call passes a source address; the second, with every text argument
            // empty, is expected to return false.
            Assert.True(await Services.PostSuggestion(Url, Key, Agent, "tech", "http://site.example", "", "sitenews", ""));
            Assert.False(await Services.PostSuggestion(Url, Key, Agent, "tech", "", "", "", ""));
        }

        [Fact]
        public async Task AWrongApiKeyGivesAnEmptyList()
        {
            // A rejected key is expected to yield an empty list, not an exception.
            Assert.Empty(await Services.FetchNews(Url, "wrong-key", Agent, "tech", "gadgets", null, null, false, null));
        }

        [Fact]
        public async Task NoServerGivesAnEmptyList()
        {
            // Port 0 lets the system pick a free port; stopping the listener at once leaves
            // nothing on it, so the request finds no server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var lists = await Services.FetchListInGroup("http://127.0.0.1:" + port, Key, Agent, "tech", "gadgets", false);

            Assert.Empty(lists);
        }
    }
}
