<%@ Page Language="C#" AutoEventWireup="false" Inherits="PelbeLix.logout" %>
<html><head><title>PelbeLix - Logout</title></head><body></body></html>
