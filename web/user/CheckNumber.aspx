<%@ Page Language="C#" AutoEventWireup="true" CodeFile="CheckNumber.aspx.cs" Inherits="user_CheckNumber" %>
