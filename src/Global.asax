<%@ Application Codebehind="Global.asax.cs" Inherits="SELMELIN.Api.WebApiApplication" Language="C#" %>
