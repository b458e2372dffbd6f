<%@ Application Inherits="ead_news.MvcApplication" %>
