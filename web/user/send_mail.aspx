<%@ Page Language="C#" AutoEventWireup="true" CodeFile="send_mail.aspx.cs" Inherits="user_send_mail" %>
