<%@ Application Language="C#" Inherits="ExampleApplication" %>
