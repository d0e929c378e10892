<%@ WebService Language="C#" Class="mobileLibWebService.webServiceModify" %>
