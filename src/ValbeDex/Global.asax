<%@ Application Codebehind="Global.asax.cs" Inherits="ValbeDex.MvcApplication" Language="C#" %>
