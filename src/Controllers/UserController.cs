using System;
using System.Web.Mvc;
using System.Web.Security;
using ead_news.Models;

namespace ead_news.Controllers
{
    public class UserController : Controller
    {
        private IUser userRepo;

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        /// <param name="userRepo">IUser implementation dependency</param>
        public UserController(IUser userRepo)
        {
            this.userRepo = userRepo;
        }

        /// <summary>
        /// Loads the registration form.
        /// </summary>
        public ActionResult register()
        {
            return View();
        }

        /// <summary>
        /// Registers a new user, unless the name is taken.
        /// </summary>
        /// <param name="user">User details</param>
        /// <returns>Redirects to the login page.</returns>
        [HttpPost]
        public ActionResult register(User user)
        {
            if (userRepo.UsernameExists(user.Name))
            {
                ViewBag.ErrorMessage = "Username already exists!";
                return View();
            }

            userRepo.AddUser(user);

            return RedirectToAction("login");
        }

        /// <summary>
        /// Loads the login form.
        /// </summary>
        public ActionResult login()
        {
            return View();
        }

        /// <summary>
        /// Signs an user in.
        /// </summary>
        /// <param name="user">Name and password</param>
        /// <returns>Redirects to the feed page.</returns>
        [HttpPost]
        public ActionResult login(User user)
        {
            User myUser;

            try
            {
                myUser = userRepo.login(user);
            }
            catch (Exception)
            {
                ViewBag.ErrorMessage = "Wrong username or password!";
                return View();
            }

            FormsAuthentication.SetAuthCookie(myUser.Name, false);
            Session["UserId"] = myUser.Id;

            return RedirectToAction("feed", "Post");
        }
    }
}
