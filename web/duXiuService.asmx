<%@ WebService Language="C#" Class="mobileLibWebService.duXiuService" %>
