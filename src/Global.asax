<%@ Application Language="C#" Inherits="PelbeLix.Global" %>
