<%@ WebService Language="C#" Class="mobileLibWebService.weipuService" %>
