<%@ Page Language="C#" AutoEventWireup="true" CodeFile="dunhuakuang.aspx.cs" Inherits="dunhuakuang" %>
