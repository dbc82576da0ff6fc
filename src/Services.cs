/*
 * Builds query-string URLs for a remote content API, sends GET or POST requests with HttpClient
 * over a NativeMessageHandler, and turns the JSON replies into lists of model objects. Each public
 * Fetch method assembles its URL, most of them through prepareFilter for the group or list
 * selector plus an optional beforeid and limit. It then sets the User-Agent and a TIMEOUT-second
 * limit on a fresh client and hands the body text to a matching Deserialize method. Most
 * Deserialize methods walk a JSON array item by item and read each field through ParseJToken,
 * which turns absent keys into empty strings. Failures during the request and parsing steps are
 * caught and become an empty list, an empty AppData or false. The paged fetches also record their
 * refresh flag and beforeID in the shared static fields refresh and more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using ModernHttpClient;

namespace LorveTec.Core
{
    /// <summary>
    /// A static class, so its state is process-wide: the three public fields are shared by every
    /// caller and every concurrent request.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Read at the start of each request to build the client's TimeSpan, so a change affects
        /// only later calls. The value 30 gives a 30-second limit. A value of zero or less makes
        /// the Timeout setter throw, and the surrounding catch turns that into an empty result.
        /// </summary>
        public static int TIMEOUT = 30; //seconds
        /// <summary>
        /// Overwritten with the isRefresh argument by FetchListInGroup and by the paged fetches for
        /// news, tweets, Facebook, Instagram and video; the featured and social-object fetches
        /// leave it unchanged. Because it is static, the last call to start wins when requests
        /// overlap.
        /// </summary>
        public static bool refresh = false;
        /// <summary>
        /// Holds the beforeID passed to the most recent paged fetch, or null when that fetch asked
        /// for the first page. It is set before the request is sent, so it reflects the request
        /// even if the request later fails.
        /// </summary>
        public static string more = null;
  
        /// <summary>
        /// Requests the group lists for one group and returns them as Group objects. An empty list
        /// means either that there are no groups or that any step failed.
        /// </summary>
        public async static Task<List<Group>> FetchListInGroup(string URL, string api_key, string user_agent, string subject, string group, bool isRefresh)
        {
            refresh = isRefresh;

            // Values are inserted as given, without escaping, so a group containing "&" or "="
            // would change the query; callers must pass ready-to-use text. For URL "U", key "K",
            // subject "S" and group "g" this yields
            // "U/static?apikey=K&subject=S&request=grouplists&group=g".
            String myURL = string.Format("{0}/static?apikey={1}&subject={2}&request=grouplists&group={3}", URL, api_key, subject, group);

            // A new client and native handler are created and disposed for each call, so no
            // headers or settings carry over between requests.
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    // new TimeSpan(0, 0, TIMEOUT) reads TIMEOUT as seconds, so the default of 30
                    // gives a 30-second limit for the whole request, including reading the
                    // response.
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    // Throws UriFormatException when URL is not absolute; because this is inside
                    // the try, the call then ends with an empty list. The request URL is itself
                    // absolute, so the base address does not change which address is requested.
                    client.BaseAddress = new Uri(URL);
                    // A timeout surfaces as a TaskCanceledException, which the general handler
                    // below catches.
                    var response = await client.GetAsync(myURL);
                    if (response != null)
                    {
                        // Unlike the other fetches, there is no check for status 200 here, so any
                        // 2xx reply is parsed. A non-2xx status throws HttpRequestException, which
                        // lands in the general catch.
                        response.EnsureSuccessStatusCode();
                        return DeserializeGroups(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Group>(); }
                }
                catch (WebException e)
                {
                    // Both handlers return the same empty list; the WebException branch differs
                    // only in the type it matches.
                    return new List<Group>();
                }
                catch (Exception e)
                {
                    return new List<Group>();
                }
            }
        }

        
        /// <summary>
        /// Fetches social objects sorted by name. Text in settings that already starts with
        /// "group=" or "list=" is used as a query parameter as it is; anything else is treated as a
        /// list id. settings must not be null, because StartsWith runs before the try and a null
        /// would make the returned task fail with NullReferenceException.
        /// </summary>
        public async static Task<List<SocialObject>> FetchSocialObject(string URL, string api_key, string user_agent, string subject, string settings)
        {
            if (!settings.StartsWith("group=", StringComparison.CurrentCulture) && !settings.StartsWith("list=", StringComparison.CurrentCulture))
            {
                // For example, "12" becomes "list=12", while "group=sports" is left unchanged.
                settings = "list="+settings;
            }

            StringBuilder myURL = new StringBuilder();
            // sort=name is always appended after the settings parameter, e.g.
            // "U/socialobject?apikey=K&subject=S&list=12&sort=name".
            myURL.AppendFormat("{0}/socialobject?apikey={1}&subject={2}&{3}&sort=name", URL, api_key, subject, settings);
            String requestUrl= myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    // Only status 200 is accepted. Any other success code, such as 204, returns an
                    // empty list without reading the body, so the EnsureSuccessStatusCode call
                    // that follows cannot throw.
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeSocialObject(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<SocialObject>(); }
                }
                catch (WebException e)
                {
                    return new List<SocialObject>();
                }
                catch (Exception e)
                {
                    return new List<SocialObject>();
                }
            }
        }

        /// <summary>
        /// Builds the group or list part of the query string shared by the news, tweet, Facebook,
        /// Instagram and video fetches. A non-null filter always wins and becomes
        /// "&amp;list=filter". Otherwise, a group that already contains "group=" or "list=" is
        /// appended as a raw parameter, and any other group becomes "&amp;group=group". With both
        /// null the result is empty, so the request carries only apikey and subject.
        /// </summary>
        static private string prepareFilter(string group, string filter)
        {
            StringBuilder myURL = new StringBuilder();
            if (filter != null)
            {
                myURL.AppendFormat("&list={0}", filter);
            }
            else if(group != null)
            {
                // Uses Contains rather than the StartsWith test in FetchSocialObject, so a value
                // such as "x&list=3" also passes through unchanged. Example: group "list=7" gives
                // "&list=7", and group "sports" gives "&group=sports".
                if (group.Contains("group=") || group.Contains("list="))
                {
                    myURL.AppendFormat("&{0}", group);
                }
                else
                {
                    myURL.AppendFormat("&group={0}", group);
                }
            }
            return myURL.ToString();
        }

        /// <summary>
        /// Fetches one page of news. Passing the id of the oldest item already shown as beforeID
        /// asks the server for items before it. limit, when not null, is sent as text to cap the
        /// page size. Any failure gives an empty list.
        /// </summary>
        public async static Task<List<News>> FetchNews(string URL, string api_key, string user_agent, string subject, string group, string filter, string beforeID, bool isRefresh, string limit)
        {
            // Recorded before the URL is built and before any await, so the shared fields change
            // even when the request later fails.
            refresh = isRefresh;
            more = beforeID;


            StringBuilder myURL = new StringBuilder();
            // Parameters are appended in the fixed order apikey, subject, filter, beforeid, limit.
            // For example, group "g", beforeID "42" and limit "10" yield
            // "U/news?apikey=K&subject=S&group=g&beforeid=42&limit=10".
            myURL.AppendFormat("{0}/news?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, filter));
            if (beforeID != null)
            {
                myURL.AppendFormat("&beforeid={0}", beforeID);
            }
            if (limit != null)
            {
                myURL.AppendFormat("&limit={0}", limit);
            }
            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        // An empty list here can also mean the body was not a JSON array or that
                        // its first item failed to parse, because DeserializeNews keeps only the
                        // items read before a failure.
                        return DeserializeNews(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<News>(); }
                }
                catch (WebException e)
                {
                    return new List<News>();
                }
                catch (Exception e)
                {
                    return new List<News>();
                }
            }
        }


        /// <summary>
        /// Same paging scheme as FetchNews, against the tweets resource and without a limit
        /// parameter.
        /// </summary>
        public async static Task<List<Tweet>> FetchTwiter(string URL, string api_key, string user_agent, string subject, string group, string filter, string beforeID, bool isRefresh)
        {
            refresh = isRefresh;
            more = beforeID;


            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/tweets?apikey={1}&subject={2}", URL, api_key, subject);
            // With group and filter both null, prepareFilter contributes nothing, so only apikey,
            // subject and any beforeid are sent.
            myURL.Append(prepareFilter(group, filter));
            if (beforeID != null)
            {
                myURL.AppendFormat("&beforeid={0}", beforeID);
            }
            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeTwitter(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Tweet>(); }
                }
                catch (WebException e)
                {
                    return new List<Tweet>();
                }
                catch (Exception e)
                {
                    return new List<Tweet>();
                }
            }
        }

        /// <summary>
        /// Unpaged tweet request selected by group alone: no filter or beforeid is sent, and the
        /// shared fields refresh and more are not touched.
        /// </summary>
        public async static Task<List<Tweet>> FetchTwiterFeatured(string URL, string api_key, string user_agent, string subject, string group)
        {
            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/tweets?apikey={1}&subject={2}", URL, api_key, subject);
            // Passing null as filter lets the group value alone decide between "&group=" and a raw
            // group/list parameter.
            myURL.Append(prepareFilter(group, null));

            String requestUrl = myURL.ToString();
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeTwitter(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Tweet>(); }
                }
                catch (WebException e)
                {
                    return new List<Tweet>();
                }
                catch (Exception e)
                {
                    return new List<Tweet>();
                }
            }
        }

        /// <summary>
        /// Fetches a page of Facebook posts with the same paging parameters as FetchTwiter.
        /// </summary>
        public async static Task<List<Facebook>> FetchFacebook(string URL, string api_key, string user_agent, string subject, string group, string filter, string beforeID, bool isRefresh)
        {
            refresh = isRefresh;
            more = beforeID;


            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/facebook?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, filter));
            if (beforeID != null)
            {
                myURL.AppendFormat("&beforeid={0}", beforeID);
            }
            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    // No BaseAddress is set here; the request URL is absolute, so the target is
                    // the same as in the methods that do set it.
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeFacebook(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Facebook>(); }
                }
                catch (WebException e)
                {
                    return new List<Facebook>();
                }
                catch (Exception e)
                {
                    return new List<Facebook>();
                }
            }
        }

        /// <summary>
        /// Unpaged Facebook request selected by group, leaving refresh and more unchanged.
        /// </summary>
        public async static Task<List<Facebook>> FetchFacebookFeatured(string URL, string api_key, string user_agent, string subject, string group)
        {
            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/facebook?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, null));

            String requestUrl = myURL.ToString();
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeFacebook(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Facebook>(); }
                }
                catch (WebException e)
                {
                    return new List<Facebook>();
                }
                catch (Exception e)
                {
                    return new List<Facebook>();
                }
            }
        }

        /// <summary>
        /// Paged Instagram fetch using the same parameters as FetchTwiter.
        /// </summary>
        public async static Task<List<Instagram>> FetchInstagram(string URL, string api_key, string user_agent, string subject, string group, string filter, string beforeID, bool isRefresh)
        {
            refresh = isRefresh;
            more = beforeID;


            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/instagram?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, filter));
            if (beforeID != null)
            {
                myURL.AppendFormat("&beforeid={0}", beforeID);
            }
            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    var response = await client.GetAsync(requestUrl);

                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeInstagram(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Instagram>(); }
                }
                catch (WebException e)
                {
                    return new List<Instagram>();
                }
                catch (Exception e)
                {
                    return new List<Instagram>();
                }
            }
        }


        /// <summary>
        /// Unpaged Instagram fetch selected by group, leaving the shared fields unchanged.
        /// </summary>
        public async static Task<List<Instagram>> FetchInstagramFeatured(string URL, string api_key, string user_agent, string subject, string group)
        {
            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/instagram?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, null));

            String requestUrl = myURL.ToString();
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeInstagram(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Instagram>(); }
                }
                catch (WebException e)
                {
                    return new List<Instagram>();
                }
                catch (Exception e)
                {
                    return new List<Instagram>();
                }
            }
        }

        /// <summary>
        /// Paged video fetch. The resource path is "youtube", while the items become Video objects.
        /// </summary>
        public async static Task<List<Video>> FetchVideo(string URL, string api_key, string user_agent, string subject, string group, string filter, string beforeID, bool isRefresh)
        {
            refresh = isRefresh;
            more = beforeID;


            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/youtube?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, filter));
            if (beforeID != null)
            {
                myURL.AppendFormat("&beforeid={0}", beforeID);
            }
            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeVideo(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Video>(); }
                }
                catch (WebException e)
                {
                    return new List<Video>();
                }
                catch (Exception e)
                {
                    return new List<Video>();
                }
            }
        }


        /// <summary>
        /// Unpaged video fetch selected by group; refresh and more are left as they were.
        /// </summary>
        public async static Task<List<Video>> FetchVideoFeatured(string URL, string api_key, string user_agent, string subject, string group)
        {
            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/youtube?apikey={1}&subject={2}", URL, api_key, subject);
            myURL.Append(prepareFilter(group, null));

            String requestUrl = myURL.ToString();
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var response = await client.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        return DeserializeVideo(await response.Content.ReadAsStringAsync());
                    }
                    else { return new List<Video>(); }
                }
                catch (WebException e)
                {
                    return new List<Video>();
                }
                catch (Exception e)
                {
                    return new List<Video>();
                }
            }
        }

        /// <summary>
        /// Sends a suggestion as a form-encoded POST and reports the outcome as a bool. The result
        /// is true only when status 200 is reached without an exception, and false otherwise.
        /// </summary>
        public async static Task<bool> PostSuggestion(string URL, string api_key, string user_agent, string subject, string website, string facebook, string twitter, string youtube)
        {
            StringBuilder myURL = new StringBuilder();
            myURL.AppendFormat("{0}/suggestion?apikey={1}&subject={2}", URL, api_key, subject);

            String requestUrl = myURL.ToString();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(URL);
                    var param = new List<KeyValuePair<string, string>>();
                    // The name and description fields are fixed literals, not taken from the
                    // arguments; only the four link fields vary with the call.
                    // FormUrlEncodedContent escapes these values, unlike the values put into the
                    // query string.
                    param.Add(new KeyValuePair<string, string>("name", "username"));
                    param.Add(new KeyValuePair<string, string>("description", "description"));
                    param.Add(new KeyValuePair<string, string>("website_url", website));
                    param.Add(new KeyValuePair<string, string>("twitter_screen_name", twitter));
                    param.Add(new KeyValuePair<string, string>("facebook_url", facebook));
                    param.Add(new KeyValuePair<string, string>("youtube_url", youtube));
                    HttpContent content = new FormUrlEncodedContent(param);
                    // apikey and subject travel in the query string, while the six form fields
                    // travel in the request body.
                    var response = await client.PostAsync(requestUrl, content);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    else { return false; }
                }
                catch (WebException e)
                {
                    return false;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            // Reached only when the 200 branch completes; every other path has already returned
            // false inside the using block.
            return true;
        }

        /// <summary>
        /// Loads AppData records, sending the application id and REST key in the two X-Parse
        /// headers, and returns a new AppData on failure. That failure value comes from the
        /// parameterless constructor, not from DeserializeAppData, so its results list is whatever
        /// that constructor sets.
        /// </summary>
        public async static Task<AppData> GetCampain(string endpoint, string user_agent, string parse_application_id, string parse_rest_api_key)
        {
            StringBuilder myURL = new StringBuilder();
            // Endpoint "E" gives "E/classes/AppData"; there is no query string and no apikey
            // parameter.
            myURL.AppendFormat("{0}/classes/AppData", endpoint);


            String requestUrl = myURL.ToString();
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("User-Agent", user_agent);
                    client.DefaultRequestHeaders.Add("X-Parse-Application-Id", parse_application_id);
                    client.DefaultRequestHeaders.Add("X-Parse-REST-API-Key", parse_rest_api_key);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    client.BaseAddress = new Uri(endpoint);
                    var response = await client.GetAsync(requestUrl);

                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();
                        // A body that cannot be deserialized still returns normally, because
                        // DeserializeAppData catches its own exceptions.
                        return DeserializeAppData(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        return new AppData();
                    }
                }
                catch (WebException e)
                {
                    return new AppData();
                }
                catch (Exception e)
                {
                    return new AppData();
                }
            }
        }

        #region ServiceChecks
        /// <summary>
        /// Converts a JSON array of groups into Group objects, reading name and description, with
        /// missing keys becoming "". A body that is not an array returns an empty list. An
        /// exception while reading an item stops the loop and returns the groups collected so far.
        /// </summary>
        internal static List<Group> DeserializeGroups(String json)
        {
            List<Group> info = new List<Group>();
            try
            {
                JArray groups = JArray.Parse(json);
                for (int i = 0; i < groups.Count; i++)
                {
                    JToken story = groups[i];
                    Group x = new Group();
                    x.name = ParseJToken(story["name"]);
                    x.description = ParseJToken(story["description"]);
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Maps each news item field by field. published must hold a count of seconds, pic-w and
        /// pic-h must be integer text, and pic-r must be a number with "." as the decimal point. If
        /// an item lacks any of these, ParseJToken returns "", the parse throws FormatException,
        /// and the returned list holds only the items before it.
        /// </summary>
        internal static List<News> DeserializeNews(String json)
        {
            List<News> info = new List<News>();
            try
            {
                JArray stories = JArray.Parse(json);
                for (int i = 0; i < stories.Count; i++)
                {
                    JToken story = stories[i];
                    News x = new News();
                    x.identifier = ParseJToken(story["id"]);
                    x.title = ParseJToken(story["title"]);
                    x.internal_link = ParseJToken(story["internal-link"]);
                    x.slug = ParseJToken(story["slug"]);
                    x.external_link = ParseJToken(story["external-link"]);
                    string timestamp = ParseJToken(story["published"]);
                    // The base is 1970-01-01 midnight, built without a DateTimeKind, so the
                    // resulting DateTime has Unspecified kind.
                    DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    // A timestamp of "86400" adds one day to the base. double.Parse here uses the
                    // current culture, unlike the pic-r parse below.
                    time = time.AddSeconds(double.Parse(timestamp));
                    x.published = time;
                    x.author = ParseJToken(story["author"]);
                    x.author_avatar = ParseJToken(story["author-avatar"]);
                    x.author_avatar_link = ParseJToken(story["author-avatar-link"]);
                    x.author_twitter_screen_name = ParseJToken(story["author-twitter-screen-name"]);
                    x.description = ParseJToken(story["description"]);
                    x.image = ParseJToken(story["image"]);
                    x.image_credit = ParseJToken(story["image-credit"]);
                    x.image_type = ParseJToken(story["image-type"]);
                    x.content = ParseJToken(story["content"]);
                    x.socialobject_id = ParseJToken(story["socialobject_id"]);
                    x.source_socialobject_id = ParseJToken(story["source_socialobject_id"]);
                    x.pic_w = Int32.Parse(ParseJToken(story["pic-w"]));
                    x.pic_h = Int32.Parse(ParseJToken(story["pic-h"]));
                    // InvariantCulture makes "1.5" read as 1.5 whatever the device's locale.
                    x.pic_r = float.Parse(ParseJToken(story["pic-r"]), CultureInfo.InvariantCulture.NumberFormat);
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Maps tweets and, when present, the first media entry. Its media_url becomes the image,
        /// and its large size supplies h, w and the width-to-height ratio r. The NumberFormatInfo
        /// below fixes "." as the decimal separator for reading h and w.
        /// </summary>
        internal static List<Tweet> DeserializeTwitter(String json)
        {

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            List<Tweet> info = new List<Tweet>();
            try
            { 
                JArray tweets = JArray.Parse(json);
                for (int i = 0; i < tweets.Count; i++)
                {
                    JToken tweet = tweets[i];
                    Tweet x = new Tweet();
                    x.identifier = ParseJToken(tweet["id"]);
                    x.text = ParseJToken(tweet["text"]); 
                    x.created_at = ParseJToken(tweet["created_at"]);
                    x.user_id = ParseJToken(tweet["user_id"]);
                    x.name = ParseJToken(tweet["name"]);
                    x.screen_name = ParseJToken(tweet["screen_name"]);
                    x.profile_image_url = ParseJToken(tweet["profile_image_url"]);
                    x.socialobject_id = ParseJToken(tweet["socialobject_id"]);
                    // An absent media key gives "" from ParseJToken, so such tweets keep an empty
                    // image and no size fields.
                    if(ParseJToken(tweet["media"]).Equals(""))
                    {
                        x.image = "";
                    }else
                    {
                        // media comes back from ParseJToken as JSON text and is parsed again; only
                        // element 0 is used. An empty array makes [0] throw, which ends the loop
                        // for this tweet and all later ones.
                        JToken media = (JArray.Parse(ParseJToken(tweet["media"])))[0];
                        x.image = ParseJToken(media["media_url"]);
                        // sizes and large are read the same way, turning the nested tokens into
                        // text and back into objects.
                        JObject sizes = JObject.Parse(ParseJToken((JObject.Parse(ParseJToken(media["sizes"])))["large"]));
                        string his=ParseJToken(sizes["h"]);
                        string wis=ParseJToken(sizes["w"]);
                        // h, w and r are set together or not at all.
                        if (!String.IsNullOrEmpty(his) && !String.IsNullOrEmpty(wis))
                        {
                            x.h = his;
                            x.w = wis;
                            // r is w divided by h, turned into text with the current culture: w
                            // "1024" and h "512" give "2". An h of "0" yields an infinite ratio
                            // rather than an exception.
                            x.r = "" + (Convert.ToDouble(wis, numberFormatInfo)/ Convert.ToDouble(his, numberFormatInfo));
                        }
                    }
                       
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Maps Facebook posts and keeps the pic-h, pic-r and pic-w fields as text. Each item must
        /// contain a from object with picture.data inside. Otherwise JObject.Parse receives "" and
        /// throws, which stops the loop.
        /// </summary>
        internal static List<Facebook> DeserializeFacebook(String json)
        {
            List<Facebook> info = new List<Facebook>();
            try
            {
                JArray facebooks = JArray.Parse(json);
                for (int i = 0; i < facebooks.Count; i++)
                {
                    JToken facebook = facebooks[i];
                    Facebook x = new Facebook();
                    x.id = ParseJToken(facebook["id"]);
                    x.caption = ParseJToken(facebook["caption"]);
                    x.created_time = ParseJToken(facebook["created_time"]);
                    x.icon = ParseJToken(facebook["icon"]);
                    x.link = ParseJToken(facebook["link"]);
                    x.message = ParseJToken(facebook["message"]);
                    x.picture = ParseJToken(facebook["picture"]);
                    x.socialobject_id = ParseJToken(facebook["socialobject_id"]);
                    x.updated_time = ParseJToken(facebook["updated_time"]);
                    x.h = ParseJToken(facebook["pic-h"]);
                    x.r = ParseJToken(facebook["pic-r"]);
                    x.w = ParseJToken(facebook["pic-w"]);
                    // from is parsed again from its JSON text; both the author name and the avatar
                    // url come from it.
                    JObject from = JObject.Parse(ParseJToken(facebook["from"]));
                    JObject picture = JObject.Parse(ParseJToken((JObject.Parse(ParseJToken(from["picture"])))["data"]));
                    x.name = ParseJToken(from["name"]);
                    x.avatar = ParseJToken(picture["url"]);
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Maps Instagram items onto the same fields as Facebook posts. fullname fills both caption
        /// and name, profilepic fills both icon and avatar, and the picture comes from
        /// images.standard_resolution.
        /// </summary>
        internal static List<Instagram> DeserializeInstagram(String json)
        {
            List<Instagram> info = new List<Instagram>();
            try
            {
                JArray instagrams = JArray.Parse(json);
                for (int i = 0; i < instagrams.Count; i++)
                {
                    JToken instagram = instagrams[i];
                    Instagram x = new Instagram();
                    x.id = ParseJToken(instagram["id"]);
                    x.caption = ParseJToken(instagram["fullname"]);
                    x.name = ParseJToken(instagram["fullname"]);
                    x.created_time = ParseJToken(instagram["published"]);
                    x.icon = ParseJToken(instagram["profilepic"]);
                    x.link = ParseJToken(instagram["link"]);
                    x.message = ParseJToken(instagram["text"]);
                    x.avatar = ParseJToken(instagram["profilepic"]);
                    x.socialobject_id = ParseJToken(instagram["socialobject_id"]);

                    JObject image = JObject.Parse(ParseJToken((JObject.Parse(ParseJToken(instagram["images"])))["standard_resolution"]));
                    x.picture = ParseJToken(image["url"]);
                    x.h = ParseJToken(image["height"]);
                    // r is always the literal "72" here and is not derived from the image's width
                    // and height.
                    x.r = "72";
                    x.w = ParseJToken(image["width"]);

                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Copies each video field as text, with no numeric parsing. Only a body that is not a JSON
        /// array, or an item that cannot be indexed by key, stops the loop.
        /// </summary>
        internal static List<Video> DeserializeVideo(String json)
        {
            List<Video> info = new List<Video>();
            try
            {
                JArray videos = JArray.Parse(json);
                for (int i = 0; i < videos.Count; i++)
                {
                    JToken video = videos[i];
                    Video x = new Video();
                    x.id = ParseJToken(video["id"]);
                    x.article = ParseJToken(video["article"]);
                    x.author = ParseJToken(video["author"]);
                    x.avatar = ParseJToken(video["avatar"]);
                    x.content = ParseJToken(video["content"]);
                    x.image = ParseJToken(video["image"]);
                    x.mobilevideolink = ParseJToken(video["mobilevideolink"]);
                    x.published = ParseJToken(video["published"]);
                    x.socialobject_id = ParseJToken(video["socialobject_id"]);
                    x.title = ParseJToken(video["title"]);
                    x.updated = ParseJToken(video["updated"]);
                    x.video_id = ParseJToken(video["video_id"]);
                    x.videolink = ParseJToken(video["videolink"]);
                    x.youtube_id = ParseJToken(video["youtube_id"]);
                    x.h = ParseJToken(video["pic-h"]);
                    x.r = ParseJToken(video["pic-r"]);
                    x.w = ParseJToken(video["pic-w"]);
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Deserializes the whole AppData object at once through JsonConvert. On any exception it
        /// returns a fresh AppData whose results list has been set to an empty list, so callers can
        /// iterate it in that case without a null check.
        /// </summary>
        internal static AppData DeserializeAppData(String json)
        {
            AppData info = new AppData();
            info.results = new List<Campain>();
            try
            {
               // The deserialized object is returned directly and never merged with info, so on
               // success a property absent from the JSON keeps whatever value AppData gives it
               // when constructed.
               return  JsonConvert.DeserializeObject<AppData>(json);

            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Reads id, name and avatar of each social object, and stops at the first item that fails
        /// while keeping the earlier ones.
        /// </summary>
        internal static List<SocialObject> DeserializeSocialObject(String json)
        {
            List<SocialObject> info = new List<SocialObject>();
            try
            {
                JArray stories = JArray.Parse(json);
                for (int i = 0; i < stories.Count; i++)
                {
                    JToken story = stories[i];
                    SocialObject x = new SocialObject();
                    x.id = ParseJToken(story["id"]);
                    x.name = ParseJToken(story["name"]);
                    x.avatar = ParseJToken(story["avatar"]);
                    info.Add(x);
                }
            }
            catch (FormatException e)
            {
            }
            catch (JsonException e)
            {
            }
            catch (Exception e)
            {
            }
            return info;
        }

        /// <summary>
        /// Turns a token into text. A missing key (a null token) becomes "", a string value becomes
        /// its raw text, and an object or array becomes its JSON text, which is why the nested
        /// fields above are parsed again with JObject.Parse or JArray.Parse.
        /// </summary>
        private static string ParseJToken(JToken obj)
        {

            if (obj == null)
                return "";
            return obj.ToString();
        }
        #endregion

        #region Parse

        #region Analytics

        /// <summary>
        /// Posts a JSON event body to trackURL/events/eventName with the two X-Parse headers. The
        /// task finishes normally whether or not the post succeeds, and the reply body is read but
        /// discarded. Unlike the other requests, no User-Agent header is sent.
        /// </summary>
        public async static Task TrackEventAsync(string eventName, string appId, string restApiKey, string body, string trackURL)
        {
            
            String myURL = string.Format("{0}/events/{1}", trackURL, eventName);

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("X-Parse-Application-Id", appId);
                    client.DefaultRequestHeaders.Add("X-Parse-REST-API-Key", restApiKey);
                    client.Timeout = new TimeSpan(0, 0, TIMEOUT);
                    // body is sent as given, so it must already be JSON text; it is encoded as
                    // UTF-8 with content type application/json.
                    var content = new System.Net.Http.StringContent(body, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(myURL, content);
                    if (response != null)
                    {
                        // A non-success status throws here and is caught below, so event failures
                        // never reach the caller.
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsStringAsync();
                    }
                }
                catch (WebException e)
                {

                }
                catch (Exception e)
                {

                }
            }
        }



        #endregion

        #endregion
    }

}
