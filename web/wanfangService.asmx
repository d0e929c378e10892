<%@ WebService Language="C#" Class="mobileLibWebService.wanfangService" %>
