<%@ Page Language="C#" AutoEventWireup="true" CodeFile="userfolist.aspx.cs" Inherits="FolderListPage" %>
