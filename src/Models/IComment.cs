/*
 * Contract for adding a comment and deleting one by id.
 */
using System;
using System.Web;

namespace ead_news.Models
{
    public interface IComment
    {
        Boolean AddComment(Comment c);
        Boolean DeleteComment(int id);
    }
}
