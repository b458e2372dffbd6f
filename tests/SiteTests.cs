/*
 * Drives the running site over HTTP with clients that do not follow redirects, so tests can read
 * redirect targets such as the login page. The static constructor registers and signs in one
 * author, saves two posts through the form, reads them back through PostRepository, and seeds one
 * like and one comment on the first, giving fixed totals that several tests assert. The shared
 * client keeps the sign-in cookie between requests; tests needing an anonymous or different user
 * build their own client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using ead_news.Models;
using Xunit;

namespace ead_news.Tests
{
    // drives the site that test.sh starts, signed in as site_author
    public class SiteTests
    {
        /// <summary>
        /// Created by the static field initializer, which runs before the static constructor body
        /// uses it.
        /// </summary>
        static HttpClient client = NewClient();
        /// <summary>
        /// The tests assume GetPostList returns site first at index 0 and site second at index 1.
        /// </summary>
        static Post[] posts;

        static SiteTests()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath("../../src/App_Data"));
            Send(client, "User/register", "Name=site_author&Password=pw");
            // Logging in sets the auth cookie that the shared client sends on every later request.
            Send(client, "User/login", "Name=site_author&Password=pw");
            Save("Title=site first&Content=<b>one</b>&Tags=site_news,site_sport");
            Save("Title=site second&Content=two&Tags=site_news");
            posts = new PostRepository().GetPostList("site_author").ToArray();
            // The author likes and comments on their own first post, so totals of 1 appear for
            // site_news and for site_author.
            RepositoryTests.LikeAndComment(posts[0].Id, posts[0].AuthorID);
        }

        static HttpClient NewClient()
        {
            // With redirects off, a redirect response comes back as-is and its Location header can
            // be checked.
            return new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:57108/") };
        }

        static HttpResponseMessage Send(HttpClient c, string url, string form = null)
        {
            // A null form means GET; otherwise the form is posted URL-encoded, and the call waits
            // on Result.
            return (form == null ? c.GetAsync(url) : c.PostAsync(url, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"))).Result;
        }

        static string Text(string url, string form = null, HttpClient c = null)
        {
            return Send(c ?? client, url, form).Content.ReadAsStringAsync().Result;
        }

        static void Save(string form)
        {
            // Fetches the new-post form first and scrapes its hidden anti-forgery token; the same
            // client holds the matching cookie, and savePost stores nothing without the token.
            Send(client, "Post/savePost", form + "&__RequestVerificationToken=" + Regex.Match(Text("Post/newPost"), "Token\" type=\"hidden\" value=\"([^\"]*)").Groups[1].Value);
        }

        static HttpResponseMessage Upload(string fileName, HttpClient c = null)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            // Sends four fixed bytes as the file body; only the file name differs between accepted
            // and refused uploads.
            form.Add(new ByteArrayContent(new byte[] { 137, 80, 78, 71 }), "file", fileName);
            return (c ?? client).PostAsync("Post/uploadImage", form).Result;
        }

        [Fact]
        public void Register_refuses_a_taken_name()
        {
            HttpClient c = NewClient();
            // The first registration of site_taken redirects to login; the second, with the same
            // name, re-renders the form with the error.
            Assert.Equal("/User/login", Send(c, "User/register", "Name=site_taken&Password=pw").Headers.Location.OriginalString);
            Assert.Contains("Username already exists!", Text("User/register", "Name=site_taken&Password=x", c));
        }

        [Fact]
        public void Login_signs_in_and_refuses_a_wrong_password()
        {
            HttpClient c = NewClient();
            Assert.Contains("Wrong username or password!", Text("User/login", "Name=site_author&Password=bad", c));
            // After a failed login the feed still redirects to login, so nothing was signed in;
            // StartsWith allows a query string after the path.
            Assert.StartsWith("/User/login", Send(c, "Post/feed").Headers.Location.OriginalString);
            Send(c, "User/login", "Name=site_author&Password=pw");
            Assert.Equal(HttpStatusCode.OK, Send(c, "Post/feed").StatusCode);
        }

        [Fact]
        public void SavePost_stores_author_and_date_and_reuses_a_tag()
        {
            Assert.Contains("action=\"/Post/savePost\"", Text("Post/newPost"));
            // Only the day is compared, since the form sends no date and the server sets the time
            // when saving.
            Assert.Equal(DateTime.Today, posts[1].Date.Date);
            // site second's only tag has the same Id as site first's site_news tag, so an existing
            // tag name is reused, not duplicated.
            Assert.Equal(posts[0].Tags.Single(t => t.Name == "site_news").Id, posts[1].Tags.Single().Id);
            Assert.StartsWith("/User/login", Send(NewClient(), "Post/savePost", "Title=site anonymous&Content=x&Tags=x").Headers.Location.OriginalString);
            // No token is attached here, and the count below stays 2, so this post is refused.
            Send(client, "Post/savePost", "Title=site forged&Content=x&Tags=x");
            Assert.Equal(2, new PostRepository().GetPostList("site_author").Count);
        }

        [Fact]
        public void Feed_lists_every_post()
        {
            string feed = Text("Post/feed");
            // Each title must link to its post and be followed by a link to the author's search
            // page.
            Assert.Contains("site first</a> by <a href=\"/Post/searchByAuthor/site_author\">", feed);
            Assert.Contains("site second", feed);
        }

        [Fact]
        public void SearchByTag_gives_totals_or_tag_not_found()
        {
            // Totals come from the seeded like and comment on site first; site second adds none.
            Assert.Contains("Likes: 1, Responses: 1", Text("Post/searchByTag", "key=site_news"));
            Assert.Contains("Tag not found!", Text("Post/searchByTag", "key=site_none"));
        }

        [Fact]
        public void SearchByTagAjax_gives_json_or_no_posts()
        {
            string json = Text("Post/searchByTagAjax", "key=site_news");
            // The start of the JSON is compared exactly, so property names and their order are
            // part of what the page returns.
            Assert.StartsWith("{\"tag\":\"site_news\",\"commentCount\":1,\"likeCount\":1,\"posts\":[{\"id\":" + posts[0].Id + ",\"title\":\"site first\"", json);
            // site second, last in the array, carries zero counts and its author's name.
            Assert.Contains("\"content\":\"two\",\"commentCount\":0,\"likeCount\":0,\"author\":\"site_author\"}]}", json);
            // An unknown tag still gives JSON, with an empty posts array instead of an error.
            Assert.EndsWith("\"posts\":[]}", Text("Post/searchByTagAjax", "key=site_none"));
        }

        [Fact]
        public void SearchByAuthor_gives_totals_and_picture()
        {
            string page = Text("Post/searchByAuthor/site_author");
            Assert.Contains("Likes: 1, Responses: 1", page);
            // The profile picture path is formed from the author's numeric Id.
            Assert.Contains("http://localhost:57108/Files/" + posts[0].AuthorID + "_profile_pic.jpg", page);
        }

        [Fact]
        public void ViewPost_marks_only_a_liked_post()
        {
            // Only the first post was liked by site_author, so only its page shows the active like
            // class.
            Assert.Contains("class=\"like-active-ead\"", Text("Post/viewPost/" + posts[0].Id));
            Assert.DoesNotContain("like-active-ead", Text("Post/viewPost/" + posts[1].Id));
        }

        [Fact]
        public void UploadImage_saves_images_only()
        {
            string json = Upload("photo.png").Content.ReadAsStringAsync().Result;
            Assert.StartsWith("{\"Location\":\"http://localhost:57108/Files/", json);
            // Takes the file name from the end of the returned Location and checks the file was
            // written under src/Files.
            Assert.True(File.Exists("../../src/Files/" + json.Split('/').Last().TrimEnd('"', '}')));
            // A non-image name is refused with 400, and an anonymous client is redirected instead
            // of uploading.
            Assert.Equal(HttpStatusCode.BadRequest, Upload("notes.txt").StatusCode);
            Assert.Equal(HttpStatusCode.Redirect, Upload("photo.png", NewClient()).StatusCode);
        }

        [Fact]
        public void Delete_removes_the_post_everywhere()
        {
            Save("Title=site gone&Content=x&Tags=site_gone");
            int id = new PostRepository().GetPostList("site_author").Single(p => p.Title == "site gone").Id;
            HttpClient other = NewClient();
            Send(other, "User/register", "Name=site_other&Password=pw");
            Send(other, "User/login", "Name=site_other&Password=pw");
            // A different signed-in user gets 403 and the post stays.
            Assert.Equal(HttpStatusCode.Forbidden, Send(other, "Post/delete/" + id).StatusCode);
            // The author's delete redirects to the site root, which the default route maps to the
            // feed.
            Assert.Equal("/", Send(client, "Post/delete/" + id).Headers.Location.OriginalString);
            Assert.DoesNotContain("site gone", Text("Post/feed"));
            Assert.DoesNotContain("site gone", Text("Post/searchByAuthor/site_author"));
            // The tag stays searchable but lists no posts, matching the repository test.
            Assert.EndsWith("\"posts\":[]}", Text("Post/searchByTagAjax", "key=site_gone"));
        }
    }
}
