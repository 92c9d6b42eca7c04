/*
 * Runs the Hitbox streaming wrapper end to end against HitboxSite, which each test starts at the
 * XSplitServicesUrl address and disposes when done. SignedIn gets a token with the user's
 * password, then sets the account and checks that the site names the same user. The tests cover
 * sign-in with the site down, with a wrong password and with an empty name; accounts from known
 * and unknown tokens; the title; starting and stopping a stream as the engine's printed properties
 * show; and chat until it is closed.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Kel.Model.FPS;
using Stubs;
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace FPSServiceEx.Tests
{
    public class HitboxTests
    {
        /// <summary>
        /// HttpListener only accepts prefixes that end in "/", so one is appended to the configured
        /// address.
        /// </summary>
        static readonly string siteUrl = ConfigurationManager.AppSettings["XSplitServicesUrl"] + "/";

        static async Task<IStreamingWrapper> SignedIn(string user)
        {
            var hitbox = ServiceTests.Wrapper(StreamingPlatform.Hitbox);
            // Each test user's password is taken to be the name followed by "-pass".
            var code = await hitbox.GetAuthCodeAsync(new StreamingLoginParameter() { UserName = user, Password = user + "-pass" });
            // The account result must be this same user name, which proves the site knows the
            // token for this user.
            Assert.Equal(user, (await hitbox.SetAccountInfoAsync(new HitboxInfo() { Name = user, Token = code.Result.Item1 })).Result);
            return hitbox;
        }

        [Fact]
        public async Task SignInGivesATokenForTheRightPasswordOnly()
        {
            var hitbox = ServiceTests.Wrapper(StreamingPlatform.Hitbox);
            // Checked while no site is running, so building the login URL must not need a request.
            Assert.Equal(ConfigurationManager.AppSettings["HitboxApiUrl"] + "/oauth/login?app_token=YOUR_APP_TOKEN", hitbox.GetLoginUrl());
            // No site is listening yet, so the request cannot connect and is flagged as a network
            // error.
            var down = await hitbox.GetAuthCodeAsync(new StreamingLoginParameter() { UserName = "streamer", Password = "streamer-pass" });
            Assert.True(down.IsNetworkErr);
            // With the site still down, an empty name gives a plain failure and no network error,
            // so it must be turned away before any request is sent.
            var empty = await hitbox.GetAuthCodeAsync(new StreamingLoginParameter() { UserName = "", Password = "streamer-pass" });
            Assert.False(empty.IsNetworkErr);
            Assert.False(empty.Result.Item2);

            using (new HitboxSite(siteUrl))
            {
                var right = await hitbox.GetAuthCodeAsync(new StreamingLoginParameter() { UserName = "streamer", Password = "streamer-pass" });
                Assert.True(right.Result.Item2);
                Assert.NotEmpty(right.Result.Item1);
                // The password belongs to another account, so the site refuses it with 403. That
                // comes back as a failed sign-in with a null token and no network error.
                var wrong = await hitbox.GetAuthCodeAsync(new StreamingLoginParameter() { UserName = "streamer", Password = "newcomer-pass" });
                Assert.Null(wrong.Result.Item1);
                Assert.False(wrong.Result.Item2);
                Assert.False(wrong.IsNetworkErr);
            }
        }

        [Fact]
        public async Task AccountComesFromTheSiteForAKnownTokenOnly()
        {
            using (new HitboxSite(siteUrl))
            {
                var hitbox = await SignedIn("streamer");
                // The share link is built on the hitbox.tv address from the user's name.
                Assert.Equal("http://www.hitbox.tv/streamer", hitbox.ShareLink);
                Assert.True(hitbox.CanStreaming());
                hitbox.Deauthorize();
                Assert.False(hitbox.CanStreaming());

                var stranger = ServiceTests.Wrapper(StreamingPlatform.Hitbox);
                // The site never issued this token, so no account is set and this wrapper cannot
                // stream.
                var account = await stranger.SetAccountInfoAsync(new HitboxInfo() { Name = "streamer", Token = "not-issued" });
                Assert.Null(account.Result);
                Assert.False(stranger.CanStreaming());
                Assert.Null((await stranger.GetAccountInfoAsync("not-issued")).Result);
            }
        }

        [Fact]
        public async Task TitleSetsTheStatusAndTheMatchingGame()
        {
            using (var site = new HitboxSite(siteUrl))
            {
                var hitbox = await SignedIn("streamer");
                var result = await hitbox.SetTitleAsync(new GameTitleInfo() { Status = "Ranked tonight", GameName = "dota" });
                Assert.True(result.Result);
                Assert.Equal("Ranked tonight", site.Channels["streamer"].MediaStatus);
                // The category id comes from the site's game list searched with "dota"; the
                // expected "2" depends on hitbox-data.json.
                Assert.Equal("2", site.Channels["streamer"].MediaCategoryId);
            }
        }

        [Fact]
        public async Task StreamingGoesToTheBestIngestWithTheUsersKey()
        {
            using (var site = new HitboxSite(siteUrl))
            {
                // A fresh wrapper with no account fails before streaming starts.
                Assert.Equal(StartStreamingResult.Failed_With_NotParameter, await ServiceTests.Wrapper(StreamingPlatform.Hitbox).StartStreamingAsync(new XsplitGame()));

                var hitbox = await SignedIn("streamer");
                // The title posted to the site on start is expected to be this one, as the
                // MediaStatus and category checks below show.
                FPSService.Instance.LastGameTitleInfo = new GameTitleInfo() { Status = "Live now", GameName = "League of Legends" };
                var engine = ServiceTests.WatchEngine();
                Assert.Equal(StartStreamingResult.Success, await hitbox.StartStreamingAsync(new XsplitGame()));
                // (?s) lets "." span line breaks, so this checks that the share link was set
                // before the state was set to start.
                Assert.Matches(@"(?s)streaming\\custom\\sharelink = http://www\.hitbox\.tv/streamer.*streaming\\state = start", engine.ToString());
                // The title reaches the site on its own schedule, so this polls for up to 5000 ms
                // rather than checking once.
                Assert.True(SpinWait.SpinUntil(() => site.Channels["streamer"].MediaStatus == "Live now", 5000));
                Assert.Equal("12", site.Channels["streamer"].MediaCategoryId);
                Assert.Contains(@"streaming\service-name = custom", engine.ToString());
                // The stream name is the site's stream path: the user, then "?key=" and that
                // channel's stream key.
                Assert.Contains($@"streaming\custom\streamname = streamer?key={site.Channels["streamer"].StreamKey}", engine.ToString());
                // The expected URL is an ingest listed in hitbox-data.json.
                Assert.Contains(@"streaming\custom\rtmpurl = rtmp://127.0.0.1/us-east", engine.ToString());
                Assert.True(await hitbox.StopStreamingAsync());
                // EndsWith makes sure the state set to stop is the last property the engine was
                // given.
                Assert.EndsWith("streaming\\state = stop" + Environment.NewLine, engine.ToString());

                var newcomer = await SignedIn("newcomer");
                Assert.Equal(StartStreamingResult.Success, await newcomer.StartStreamingAsync(new XsplitGame()));
                // After the start, the site must have a channel for this user, whether or not the
                // data file gave one.
                Assert.True(site.Channels.ContainsKey("newcomer"));

                var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FPSConfig.json");
                var selected = File.ReadAllText(settings);
                // "{}" leaves no selected account, so the start must fail with
                // Failed_With_JustNeedLogin. The finally restores the file so that later tests
                // still see the selection.
                File.WriteAllText(settings, "{}");
                try
                {
                    Assert.Equal(StartStreamingResult.Failed_With_JustNeedLogin, await newcomer.StartStreamingAsync(new XsplitGame()));
                }
                finally
                {
                    File.WriteAllText(settings, selected);
                }
            }
        }

        [Fact]
        public async Task ChatSendsToTheUsersChannelUntilClosed()
        {
            using (var site = new HitboxSite(siteUrl))
            {
                var hitbox = await SignedIn("streamer");
                Assert.True(await hitbox.InitChatAsync());
                Assert.True(await hitbox.SendChatMessageAsync("good game"));
                Assert.Contains("good game", site.Channels["streamer"].ChatLines);
                await hitbox.CloseChatAsync();
                // After CloseChatAsync, sending must fail rather than reach the channel.
                Assert.False(await hitbox.SendChatMessageAsync("after close"));
            }
        }
    }
}
