<%@ WebService Language="C#" Class="mobileLibWebService.sinomedService" %>
