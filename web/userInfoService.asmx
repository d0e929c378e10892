<%@ WebService Language="C#" Class="mobileLibWebService.userInfo" %>
