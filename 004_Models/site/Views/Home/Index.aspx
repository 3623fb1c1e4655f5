<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var students = (PagedList.IPagedList<Student>)ViewBag.OnePageOfProducts; %>
<html><body>
<h1>Kursister</h1>
<p><%: ViewBag.IntervalFromDate %> - <%: ViewBag.IntervalToDate %></p>
<p>Sorter: <a href="?sortString=name asc">Efternavn</a> <a href="?sortString=absence desc">Fravær</a> <a href="?sortString=username asc">Brugernavn</a></p>
<table>
<tr><th>Brugernavn</th><th>Navn</th><th>Fødselsdag</th><th>Kategori</th><th>Fravær %</th></tr>
<% foreach (var s in students) { %>
<tr><td><%: s.STUDIENR %></td><td><%: s.FullName %></td><td><%: s.BirthDay %></td><td><%: s.CategoryCode %></td><td><%: s.AbsencePercentAsString %></td></tr>
<% } %>
</table>
<p>Side <%: students.PageNumber %> af <%: students.PageCount %>
<% if (students.HasNextPage) { %><a href="?page=<%: students.PageNumber + 1 %>&amp;pagesize=<%: students.PageSize %>&amp;sortString=<%: ViewBag.SortString %>">Næste</a><% } %></p>
<p><a href="<%: Url.Action("Index", "Reports") %>">Rapporter</a> <a href="<%: Url.Action("ViewProfile", "Account") %>">Profil</a></p>
</body></html>
