<%@ WebService Language="C#" Class="mobileLibWebService.cnkiTestService" %>
