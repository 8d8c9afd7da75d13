<%@ WebService Language="C#" Class="MvcUpdate.UpdateService" %>
