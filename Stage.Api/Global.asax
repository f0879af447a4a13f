<%@ Application Codebehind="Global.asax.cs" Inherits="Stage.Api.MvcApplication" Language="C#" %>
