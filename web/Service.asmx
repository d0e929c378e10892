<%@ WebService Language="C#" Class="mobileLibWebService.newsService" %>
