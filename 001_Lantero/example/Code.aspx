<%@ Page Language="C#" %><%= Session["CheckCode"] %>
