<%@ Application Inherits="MvcUpdate.MvcApplication" Language="C#" %>
