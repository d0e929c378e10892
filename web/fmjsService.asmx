<%@ WebService Language="C#" Class="mobileLibWebService.fmjsService" %>
