// Stand-in for the feed backend, the maker's own server, which can't be had: at /api it answers
// the library's feed requests from the made-up items in data.json. The same process hosts the
// real Parse Server (npm package parse-server, on PostgreSQL) at /parse, for the daily campaign
// and the analytics events.
const express = require('express');
const { ParseServer } = require('parse-server');
const Parse = require('parse/node');
const data = require('./data.json');

const port = process.env.PORT || 1337;
const feedApiKey = process.env.FEED_API_KEY || 'feed-key';
const feeds = ['news', 'tweets', 'facebook', 'instagram', 'youtube'];
const suggestionFields = ['website_url', 'facebook_url', 'twitter_screen_name', 'youtube_url'];

// The feed part: each answer is computed from the request's apikey, subject, group or list,
// sort, beforeid and limit.
const feed = express.Router();

feed.use((req, res, next) =>
{
    if (req.query.apikey !== feedApiKey)
    {
        return res.status(401).json({ error: 'unknown apikey' });
    }
    req.subject = data.subjects[req.query.subject] || { lists: [], sources: [] };
    next();
});

/** The sources of the subject in group G, or in list L, or all of them when neither has a value. */
function sourcesOf(subject, query)
{
    if (query.group)
    {
        const lists = subject.lists.filter(l => l.group === query.group).map(l => l.id);
        return subject.sources.filter(s => s.lists.some(id => lists.includes(id)));
    }
    if (query.list)
    {
        return subject.sources.filter(s => s.lists.includes(query.list));
    }
    return subject.sources;
}

feed.get('/static', (req, res) =>
{
    if (req.query.request !== 'grouplists')
    {
        return res.status(400).json({ error: 'unknown request' });
    }
    res.json(req.subject.lists.filter(l => l.group === req.query.group)
        .map(l => ({ id: l.id, name: l.name, description: l.description })));
});

feed.get('/socialobject', (req, res) =>
{
    const sources = sourcesOf(req.subject, req.query).map(s => ({ id: s.id, name: s.name, avatar: s.avatar }));
    if (req.query.sort === 'name')
    {
        sources.sort((a, b) => a.name.localeCompare(b.name));
    }
    res.json(sources);
});

for (const name of feeds)
{
    feed.get('/' + name, (req, res) =>
    {
        const ids = sourcesOf(req.subject, req.query).map(s => s.id);
        let items = (req.subject[name] || []).filter(i => ids.includes(i.socialobject_id))
            .sort((a, b) => b.id - a.id);
        if (req.query.beforeid !== undefined)
        {
            items = items.filter(i => i.id < Number(req.query.beforeid));
        }
        if (req.query.limit !== undefined)
        {
            items = items.slice(0, Number(req.query.limit));
        }
        res.json(items);
    });
}

feed.post('/suggestion', express.urlencoded({ extended: false }), (req, res) =>
{
    const form = req.body || {};
    if (!suggestionFields.some(field => form[field]))
    {
        return res.status(400).json({ error: 'no source given' });
    }
    console.log('suggestion for %s: %j', req.query.subject, form);
    res.json({ ok: true });
});

/** Keeps an analytics event as an AnalyticsEvent object, so that it can be read back. */
function saveEvent(name, body)
{
    return new Parse.Object('AnalyticsEvent').save({ name: name, body: body }, { useMasterKey: true });
}

const parse = new ParseServer({
    appId: process.env.PARSE_APP_ID || 'lorvetec',
    restAPIKey: process.env.PARSE_REST_KEY || 'rest-key',
    masterKey: process.env.PARSE_MASTER_KEY || 'master-key',
    databaseURI: process.env.DATABASE_URI || 'postgres://lorvetec:lorvetec@127.0.0.1:5432/lorvetec',
    serverURL: `http://127.0.0.1:${port}/parse`,
    analyticsAdapter: {
        appOpened: body => saveEvent('AppOpened', body),
        trackEvent: (name, body) => saveEvent(name, body),
    },
});

async function main()
{
    await parse.start();
    const app = express();
    app.use('/api', feed);
    app.use('/parse', parse.app);
    if (!await new Parse.Query('AppData').first({ useMasterKey: true }))
    {
        await Parse.Object.saveAll(data.campaign.map(row => new Parse.Object('AppData', row)), { useMasterKey: true });
    }
    app.listen(port, '127.0.0.1', () => console.log(`listening on http://127.0.0.1:${port} (feed at /api, Parse at /parse)`));
}

main().catch(error =>
{
    console.error(error);
    process.exit(1);
});
