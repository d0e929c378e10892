<%@ WebService Language="C#" Class="mobileLibWebService.springerService" %>
