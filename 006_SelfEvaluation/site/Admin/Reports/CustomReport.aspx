<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reports.CustomReport" MasterPageFile="~/MasterPages/Admin.master" Title="Custom Report" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Custom report</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Reports/Home.aspx" Text="Reports" /></p>
  <p>Exclude secondary members <asp:DropDownList ID="ddlExcludeSecondary" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
     Department <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" />
     Division <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" />
     Subdivision <asp:DropDownList ID="ddlSubdivision" runat="server" /></p>
  <asp:HiddenField ID="hfEvaluationsJson" runat="server" />
  <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
  <asp:HiddenField ID="hfDivisionsJson" runat="server" />
  <asp:HiddenField ID="hfSubdivisionsJson" runat="server" />
  <asp:HiddenField ID="hfTorrelioRanksJson" runat="server" />
  <asp:HiddenField ID="hfMedSchoolTitlesJson" runat="server" />
  <fieldset id="quantifiableQuestions"><legend>Quantifiable questions</legend>
    Evaluation <select id="quantifiableEvaluation" onchange="showQuestions();"></select>
    <div id="quantifiableQuestionList"></div>
    <a id="quantifiableReport" href="QuantifiableQuestions.aspx" onclick="return openReport();">Quantifiable questions report</a>
  </fieldset>
  <script type="text/javascript">
    // the chosen department's evaluations (hfEvaluationsJson) and their questions with countable answers: the report
    // QuantifiableQuestions.aspx is opened for the chosen units, evaluation and questions
    function field(id) { return document.getElementById(id); }
    var evaluations = JSON.parse(field('<%= hfEvaluationsJson.ClientID %>').value || '[]');
    var quantifiable = ['DropDownObject', 'CheckboxesObject', 'CheckedParagraphObject'];
    function showQuestions() {
      var evaluation = evaluations[field('quantifiableEvaluation').selectedIndex];
      var list = field('quantifiableQuestionList');
      list.innerHTML = '';
      for (var i = 0; evaluation && i < evaluation.formObjects.length; i++) {
        var question = evaluation.formObjects[i];
        if (quantifiable.indexOf(question.objectType) < 0) continue;
        var label = document.createElement('label');
        label.innerHTML = '<input type="checkbox" value="' + question.id + '" /> ';
        label.appendChild(document.createTextNode(question.objectKey + ' - ' + (question.properties.labelText || '')));
        list.appendChild(label);
        list.appendChild(document.createElement('br'));
      }
    }
    function openReport() {
      var chosen = field('quantifiableQuestionList').querySelectorAll('input:checked');
      if (chosen.length == 0) return false;
      var ids = [];
      for (var i = 0; i < chosen.length; i++) ids.push(chosen[i].value);
      window.location.href = 'QuantifiableQuestions.aspx?departmentId=' + field('<%= ddlDepartment.ClientID %>').value
        + '&divisionId=' + field('<%= ddlDivision.ClientID %>').value + '&subdivisionId=' + field('<%= ddlSubdivision.ClientID %>').value
        + '&excludeSecondary=' + (field('<%= ddlExcludeSecondary.ClientID %>').value == 'Yes')
        + '&evaluationId=' + evaluations[field('quantifiableEvaluation').selectedIndex].id + '&formObjectIds=' + ids.join(',');
      return false;
    }
    for (var i = 0; i < evaluations.length; i++) {
      var option = document.createElement('option');
      option.textContent = evaluations[i].year + ' ' + evaluations[i].reviewType + (evaluations[i].division ? ' ' + evaluations[i].division.name : '');
      field('quantifiableEvaluation').appendChild(option);
    }
    showQuestions();
  </script>
</asp:Content>
