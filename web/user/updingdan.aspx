<%@ Page Language="C#" AutoEventWireup="true" CodeFile="updingdan.aspx.cs" Inherits="user_updingdan" %>
