<%@ WebService Language="C#" Class="mobileLibWebService.thiemeService" %>
