using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using ead_news.Models;

namespace ead_news.Controllers
{
    public class PostController : Controller
    {
        /// <summary>
        /// Read once for each controller instance. "Files/" is appended straight after it, so the
        /// setting must end with "/".
        /// </summary>
        private string baseUrl = WebConfigurationManager.AppSettings["baseUrl"];

        private IPost postRepo;
        private IUser userRepo;
        private ITag tagRepo;

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        /// <param name="postRepo">IPost implementation dependency</param>
        /// <param name="userRepo">IUser implementation dependency</param>
        /// <param name="tagRepo">ITag implementation dependency</param>
        public PostController(IPost postRepo, IUser userRepo, ITag tagRepo)
        {
            this.postRepo = postRepo;
            this.userRepo = userRepo;
            this.tagRepo = tagRepo;
        }

        /// <summary>
        /// Gets the 'News feed' page, where all posts are listed.
        /// </summary>
        /// <returns>A view containing the list of posts (PostList)</returns>
        [Authorize]
        public ActionResult feed()
        {
            ViewBag.Title = "News Feed";

            // With no argument the list holds every post. searchByAuthor passes an author name to
            // narrow it.
            return View(postRepo.GetPostList());
        }

        /// <summary>
        /// Deletes a post, with a given ID.
        /// </summary>
        /// <param name="id">Post ID</param>
        /// <returns>Redirects to the feed page.</returns>
        [Authorize]
        public ActionResult delete(int id)
        {
            // only the author may delete a post
            if (postRepo.GetPost(id).AuthorID != (int) Session["UserId"])
            {
                // Only the post's author gets past this check. Session["UserId"] must already hold
                // an int, or the cast throws before any post is deleted.
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }

            postRepo.DeletePost(id);

            return RedirectToAction("feed");
        }

        /// <summary>
        /// Gets the search results of posts with a given tag.
        /// </summary>
        /// <returns>A list of posts</returns>
        [HttpPost]
        public ActionResult searchByTag()
        {
            string s = Request["key"];
            List<Post> pl = new List<Post>();
            Tag t = new Tag();
            bool f = false;

            ViewBag.Error = false;

            // posts that are liked and commented with the specific tag
            try
            {
                t = tagRepo.GetTag(s);
            }
            catch (Exception)
            {
                f = true;
                ViewBag.Error = true;
            }

            // GetTag can fail in two ways: it throws, or it returns null. Both set f, so t.Posts
            // is never read on a missing tag.
            if (t == null)
            {
                ViewBag.Error = true;
                f = true;
                ViewBag.ErrorMessage = "Tag not found!";
            }

            // When the tag is not found, the view gets an empty list with ViewBag.Error set, and
            // no Tag, Responses or Likes values.
            if (!f)
            {
                pl = t.Posts.ToList();           

                ViewBag.Tag = s;

                int commentCount = 0,
                    likeCount = 0;

                // These are totals over every post with the tag. For example, posts with 3 and 2
                // likes give Likes = 5.
                foreach (Post p in pl)
                {
                    likeCount = likeCount + p.Likes.Count();
                    commentCount = commentCount + p.Comments.Count();
                }

                ViewBag.Responses = commentCount;
                ViewBag.Likes = likeCount;
            }           
            
            return View(pl);
        }

        /// <summary>
        /// Gets the search results of posts with a given tag.
        /// </summary>
        /// <returns>A list of posts</returns>
        [HttpPost]
        public JsonResult searchByTagAjax()
        {
            int commentCount = 0,
                    likeCount = 0;

            string s = Request["key"];
            List<Post> pl = new List<Post>();
            Tag t = new Tag();
            bool f = false;

            ViewBag.Error = false;

            // posts that are liked and commented with the specific tag
            try
            {
                t = tagRepo.GetTag(s);
            }
            catch (Exception)
            {
                f = true;
                ViewBag.Error = true;                
            }                       

            if (t == null)
            {
                ViewBag.Error = true;
                f = true;
                ViewBag.ErrorMessage = "Tag not found!";
            }

            if (!f)
            { 

                pl = t.Posts.ToList();

                ViewBag.Tag = s;

                foreach (Post p in pl)
                {
                    likeCount = likeCount + p.Likes.Count();
                    commentCount = commentCount + p.Comments.Count();
                }

            }

            // If the tag lookup failed, pl is still empty, so the JSON holds an empty posts array
            // and zero counts instead of an error.
            var jPosts = from x in pl select new { id = x.Id, title = x.Title, tags = from y in x.Tags select new { tag = y.Name }, date = x.Date, content = x.Content, commentCount = x.Comments.Count(), likeCount = x.Likes.Count(), author = x.User.Name };

            var result = new { tag = s, commentCount = commentCount, likeCount = likeCount, posts = jPosts };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Gets the page with results of posts posted by an user.
        /// </summary>
        /// <param name="id">Author name</param>
        /// <returns>A list of posts</returns>
        [Authorize]
        public ActionResult searchByAuthor(string id)
        {
            List<Post> pl = postRepo.GetPostList(id);

            ViewBag.Author = id;

            int commentCount = 0, 
                likeCount = 0;

            foreach (Post p in pl)
            {
                likeCount = likeCount + p.Likes.Count();
                commentCount = commentCount + p.Comments.Count();
            }

            ViewBag.Responses = commentCount;
            ViewBag.Likes = likeCount;
            // Profile pictures are found by user id. Id 7 gives baseUrl +
            // "Files/7_profile_pic.jpg".
            ViewBag.Picture = baseUrl + "Files/" + userRepo.GetUserId(id) + "_profile_pic.jpg";

            return View(pl);
        }

        /// <summary>
        /// Gets specific post by ID.
        /// </summary> 
        /// <param name="id">Post ID</param>
        /// <returns>Post</returns>
        [Authorize]
        public ActionResult viewPost(int id)
        {
            ViewBag.Title = "Post";

            // Uses the same picture naming as the author search, keyed by the post's AuthorID.
            ViewBag.Picture = baseUrl + "Files/" + postRepo.GetPost(id).AuthorID + "_profile_pic.jpg";

            // according to whether the user has liked the post or not, present different views
            if (postRepo.IsPostLiked(id, (int) Session["UserId"]))
            {
                // This CSS class marks the like control as active. An empty string leaves it
                // unstyled.
                ViewBag.isLiked = "like-active-ead";
            }
            else
            {
                ViewBag.isLiked = "";
            }

            return View(postRepo.GetPost(id));
        }
        

        /// <summary>
        /// Registers a new post in the database.
        /// </summary>
        /// <param name="p">Post content</param>
        /// <returns>Redirects to the feed page.</returns>    
        [Authorize]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult savePost(Post p)
        {
            Tag t = null;
            List<Tag> tList = new List<Tag>();     
            
            // get selected tags (comma separated)
            string tags = Request["Tags"];

            // split them into an array, building the tag instances
            var tSplit = tags.Split(',');

            // prepare post date
            p.Date = DateTime.Now;

            // Each comma-separated name becomes one tag. A stored tag is reused so the post links
            // to the existing row, and an unknown name gets a new Tag. For example, "news,sport"
            // adds two tags.
            foreach (var t1 in tSplit)
            {                
                if (!tagRepo.tagExists(t1))
                {
                    t = new Tag { Name = t1 };                    
                }
                else
                {
                    t = tagRepo.GetTag(t1);
                }

                p.Tags.Add(t);
            }

            // save post to database
            postRepo.AddPost(p, (int) Session["UserId"]);            

            return RedirectToAction("feed");
        }

        /// <summary>
        /// Loads the page to write a new post.
        /// </summary>
        /// <returns>View - NewPost</returns>
        [Authorize]
        public ActionResult newPost()
        {
            ViewBag.Title = "Submit News";

            return View();
        }

        /// <summary>
        /// Helper method for TinyMCE image upload functionality
        /// </summary>
        /// <param name="file">Post image</param>
        /// <returns>JSON containing the image URL</returns>        
        [Authorize]
        [HttpPost]
        public ActionResult uploadImage(HttpPostedFileBase file)
        {
            // get posted file
            string original = Path.GetFileName(file.FileName);

            // only image files are accepted
            if (!MimeMapping.GetMimeMapping(original).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
            {
                // The type is judged only from the file name's extension through MimeMapping, not
                // from the file's content.
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }

            // give the file a unique name, keeping its extension
            string nome = Guid.NewGuid().ToString("N") + Path.GetExtension(original).ToLowerInvariant();

            // setup save path
            string nomeFinal = Server.MapPath("~/Files/");

            // save file
            file.SaveAs(Path.Combine(nomeFinal, nome));

            // return URL
            string urlImagem = baseUrl + "Files/" + nome;
            // TinyMCE's image upload reads the uploaded image URL from the "Location" property.
            var result = new { Location = urlImagem };

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
