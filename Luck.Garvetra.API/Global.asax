<%@ Application Codebehind="WebApiApplication.cs" Inherits="Luck.Garvetra.API.WebApiApplication" Language="C#" %>
