/*
 * Configures the MVC application at start: registers the default route, so a bare URL lands on
 * Post/feed, then installs a resolver that builds each controller with new repository instances
 * every time one is resolved.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ead_news.Controllers;
using ead_news.Models;

namespace ead_news
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Post", action = "feed", id = UrlParameter.Optional });

            // controllers take their repositories by constructor
            DependencyResolver.SetResolver(t =>
            {
                if (t == typeof(PostController))
                    return new PostController(new PostRepository(), new UserRepository(), new TagRepository());
                if (t == typeof(UserController))
                    return new UserController(new UserRepository());
                // For any other type, null makes MVC fall back to its own default creation.
                return null;
            }, t => new object[0]);
        }
    }
}
