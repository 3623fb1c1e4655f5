<%@ Page Language="C#" Inherits="SelfEvaluation.Evaluations.Build" MasterPageFile="~/MasterPages/Admin.master" Title="Build Evaluation" EnableEventValidation="false" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Evaluation template</h1>
  <asp:Panel ID="pnlFlash" runat="server" CssClass="flash" />
  <asp:HiddenField ID="hfFormId" runat="server" />
  <asp:HiddenField ID="hfDivisionsJson" runat="server" />
  <asp:HiddenField ID="hfSelectedDivisionId" runat="server" />
  <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
  <asp:HiddenField ID="hfDeletedFormObjectsJson" runat="server" Value="[]" />
  <asp:HiddenField ID="hfDeletedFormFieldsJson" runat="server" Value="[]" />
  <asp:HiddenField ID="hfLastFormScopeUniqueId" runat="server" Value="0" />
  <asp:Panel ID="pnlOptions" runat="server">
    Department <asp:DropDownList ID="ddlDepartment" runat="server" />
    Division <asp:DropDownList ID="ddlDivision" runat="server" />
    Year <asp:DropDownList ID="ddlYear" runat="server" />
    Review type <asp:DropDownList ID="ddlReviewType" runat="server"><asp:ListItem>Annual</asp:ListItem><asp:ListItem>Promotion</asp:ListItem></asp:DropDownList>
    Status <asp:DropDownList ID="ddlStatus" runat="server"><asp:ListItem>Pending</asp:ListItem><asp:ListItem>Active</asp:ListItem><asp:ListItem>Archived</asp:ListItem></asp:DropDownList>
  </asp:Panel>
  <asp:Panel ID="pnlFormObjects" runat="server" />
  <p>Add <select id="newObjectType">
    <option value="SingleLineTextObject">Single line text</option><option value="ParagraphTextObject">Paragraph text</option>
    <option value="EmailAddressObject">E-mail address</option><option value="DropDownObject">Drop-down</option>
    <option value="CheckboxesObject">Checkboxes</option><option value="CheckedParagraphObject">Checked paragraph</option>
    <option value="TableObject">Table</option><option value="FileUploadObject">File upload</option>
    <option value="PredefinedTextObject">Predefined text</option><option value="SeparatorObject">Separator</option>
    <option value="LineBreakObject">Line break</option></select>
    <input type="button" id="addObject" value="Add" onclick="addObject(document.getElementById('newObjectType').value);" /></p>
  <fieldset id="objectSettings" hidden="hidden"><legend>Settings</legend>
    <p>Key <input type="text" id="objectKey" /> Label <input type="text" id="objectLabel" size="60" /></p>
    <p id="objectBodyTextSetting">Text <textarea id="objectBodyText" rows="5" cols="80"></textarea></p>
    <p id="objectRowsSetting">Rows <input type="text" id="objectRows" size="3" /></p>
    <div id="objectRenderedSettings"></div>
    <input type="button" id="applySettings" value="Apply" onclick="applySettings();" />
  </fieldset>
  <asp:Button ID="btnPreviewForm" runat="server" Text="Save and preview" OnClick="PreviewFormHandler" />
  <asp:Button ID="btnSaveForm" runat="server" Text="Save" OnClick="SaveFormHandler" />
  <style type="text/css">.button-increment:after { content: " + "; cursor: pointer; } .button-decrement:after { content: " - "; cursor: pointer; } .form-object-box { border: 1px solid #ccc; margin: 4px 0; padding: 4px; }</style>
  <script type="text/javascript">
    // the template's objects are kept as the JSON that the page saves (hfFormObjectsJson); each is shown as RenderObject.aspx
    // renders it, and its settings are edited in the controls RenderSettings.aspx renders for it
    function field(id) { return document.getElementById(id); }
    var objectsField = field('<%= hfFormObjectsJson.ClientID %>');
    var deletedObjectsField = field('<%= hfDeletedFormObjectsJson.ClientID %>');
    var lastIdField = field('<%= hfLastFormScopeUniqueId.ClientID %>');
    var objects = JSON.parse(objectsField.value || '[]');
    var deletedObjects = JSON.parse(deletedObjectsField.value || '[]');
    var selected = null;

    function newId() {
      var last = (parseInt(lastIdField.value, 10) || 0) + 1;
      lastIdField.value = last;
      return -last;
    }
    // the JSON as it is posted: no "<" that the site would refuse as markup, a predefined text's body HTML-encoded (the page decodes it)
    function json(value, encodeBodyText) {
      return JSON.stringify(value, function (key, text) {
        return key == 'bodyText' && encodeBodyText && text ? text.replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;') : text;
      }).replace(/</g, '\\u003c');
    }
    function store() {
      for (var i = 0; i < objects.length; i++) { objects[i].position = i + 1; }
      objectsField.value = json(objects, true);
      deletedObjectsField.value = json(deletedObjects, true);
    }
    function post(url, formObject, done) {
      var request = new XMLHttpRequest();
      request.open('POST', url);
      request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
      request.onload = function () { done(request.responseText); };
      request.send('formObject=' + encodeURIComponent(json(formObject, false)));
    }
    function newField(fieldType, key, labelText) {
      return { id: newId(), fieldType: fieldType, key: key, position: 1, choices: [], properties: { width: 300, height: 100, labelText: labelText || '' } };
    }
    function addObject(objectType) {
      var id = newId();
      var o = { id: id, objectType: objectType, objectKey: 'q' + (-id), position: objects.length + 1, 'private': false,
        properties: { labelText: '', labelWidth: 200, labelFormatting: { bold: false, italics: false, underline: false }, showWhenEmpty: true, layoutColumns: 1, columns: [], rows: 0, bodyText: '' } };
      if (objectType == 'SingleLineTextObject' || objectType == 'EmailAddressObject') o.field = newField('TextBoxField', o.objectKey);
      if (objectType == 'ParagraphTextObject') o.field = newField('TextAreaField', o.objectKey);
      if (objectType == 'FileUploadObject') o.field = newField('FileUploadField', o.objectKey);
      if (objectType == 'DropDownObject') o.field = newField('DropDownField', o.objectKey);
      if (objectType == 'CheckboxesObject' || objectType == 'TableObject') o.fields = [];
      if (objectType == 'CheckedParagraphObject') o.fields = [newField('CheckboxField', 'checkbox'), newField('TextAreaField', 'textarea')];
      objects.push(o);
      store();
      show();
      editObject(objects.length - 1);
    }
    function removeObject(index) {
      if (objects[index].id > 0) deletedObjects.push(objects[index]);
      objects.splice(index, 1);
      selected = null;
      field('objectSettings').setAttribute('hidden', 'hidden');
      store();
      show();
    }
    function moveObject(index) {
      if (index > 0) objects.splice(index - 1, 0, objects.splice(index, 1)[0]);
      store();
      show();
    }
    function show() {
      var panel = field('<%= pnlFormObjects.ClientID %>');
      panel.innerHTML = '';
      for (var i = 0; i < objects.length; i++) {
        var box = document.createElement('div');
        box.className = 'form-object-box';
        box.setAttribute('data-object-key', objects[i].objectKey);
        box.setAttribute('data-index', i);
        box.innerHTML = '<div class="form-object-view"></div><input type="button" class="edit" value="Settings" /> '
          + '<input type="button" class="up" value="Up" /> <input type="button" class="remove" value="Remove" />';
        panel.appendChild(box);
        render(objects[i], box.querySelector('.form-object-view'));
      }
    }
    function render(o, view) {
      post('../Forms/RenderObject.aspx', o, function (markup) { view.innerHTML = markup; });
    }
    function editObject(index) {
      selected = index;
      var o = objects[index];
      field('objectKey').value = o.objectKey || '';
      field('objectLabel').value = o.properties.labelText || '';
      field('objectBodyText').value = o.properties.bodyText || '';
      field('objectRows').value = o.properties.rows || 1;
      toggle('objectBodyTextSetting', o.objectType == 'PredefinedTextObject');
      toggle('objectRowsSetting', o.objectType == 'TableObject');
      post('../App/Helpers/RenderSettings.aspx', o, function (markup) {
        var box = document.createElement('div');
        box.innerHTML = markup;
        var settings = field('objectRenderedSettings');
        settings.innerHTML = '';
        settings.appendChild(box.querySelector('.form-object-settings'));
        if (o.objectType == 'DropDownObject' || o.objectType == 'CheckboxesObject' || o.objectType == 'TableObject') {
          var setting = document.createElement('div');
          setting.innerHTML = '<span class="add-choice-button button-increment"></span>';
          settings.firstChild.appendChild(setting);
        }
      });
      field('objectSettings').removeAttribute('hidden');
      return false;
    }
    function toggle(id, visible) {
      if (visible) field(id).removeAttribute('hidden'); else field(id).setAttribute('hidden', 'hidden');
    }
    // an object's buttons; the settings' + adds a choice (or column) after its row, - takes it away
    document.addEventListener('click', function (e) {
      var target = e.target;
      if (target.className == 'edit') editObject(parseInt(target.parentNode.getAttribute('data-index'), 10));
      if (target.className == 'up') moveObject(parseInt(target.parentNode.getAttribute('data-index'), 10));
      if (target.className == 'remove') removeObject(parseInt(target.parentNode.getAttribute('data-index'), 10));
      if (!target.className || target.className.indexOf('button-') < 0) return;
      var row = target.parentNode;
      if (target.className.indexOf('button-increment') >= 0) {
        var added = document.createElement('div');
        added.setAttribute('data-field-id', newId());
        added.innerHTML = '<input type="text" value="" /><span class="add-choice-button button-increment"></span><span class="remove-choice-button button-decrement"></span>';
        row.parentNode.insertBefore(added, row.getAttribute('data-field-id') ? row.nextSibling : row);
      } else {
        row.parentNode.removeChild(row);
      }
    });
    function checked(id, current) {
      var box = field(id);
      return box ? box.checked : current;
    }
    function rows() {
      var found = field('objectRenderedSettings').querySelectorAll('div[data-field-id]');
      var list = [];
      for (var i = 0; i < found.length; i++) {
        list.push({ id: parseInt(found[i].getAttribute('data-field-id'), 10), text: found[i].querySelector('input').value });
      }
      return list;
    }
    function applySettings() {
      var o = objects[selected];
      var p = o.properties;
      o.objectKey = field('objectKey').value;
      p.labelText = field('objectLabel').value;
      p.bodyText = field('objectBodyText').value;
      p.labelFormatting = { bold: checked('field-label-bold', p.labelFormatting.bold), italics: checked('field-label-italics', p.labelFormatting.italics),
        underline: checked('field-label-underline', p.labelFormatting.underline) };
      p.required = checked('field-is-required', p.required);
      p.showWhenEmpty = checked('show-when-empty', p.showWhenEmpty);
      o['private'] = checked('field-is-private', o['private']);
      if (field('field-layout-columns')) p.layoutColumns = parseInt(field('field-layout-columns').value, 10);
      var list = rows(), i, j;
      if (o.objectType == 'DropDownObject') {
        for (j = 0; j < o.field.choices.length; j++) o.field.choices[j].active = false;
        for (i = 0; i < list.length; i++) {
          var choice = null;
          for (j = 0; j < o.field.choices.length; j++) if (o.field.choices[j].id == list[i].id) choice = o.field.choices[j];
          if (!choice) { choice = { id: list[i].id }; o.field.choices.push(choice); }
          choice.text = list[i].text; choice.position = i + 1; choice.active = true;
        }
      }
      if (o.objectType == 'CheckboxesObject') {
        var boxes = [];
        for (i = 0; i < list.length; i++) {
          var box = null;
          for (j = 0; j < o.fields.length; j++) if (o.fields[j].id == list[i].id) box = o.fields[j];
          box = box || newField('CheckboxField', o.objectKey + '-' + (-list[i].id));
          box.id = list[i].id; box.position = i + 1; box.properties.labelText = list[i].text;
          boxes.push(box);
        }
        o.fields = boxes;
      }
      if (o.objectType == 'TableObject') {
        p.columns = [];
        for (i = 0; i < list.length; i++) p.columns.push({ id: list[i].id, title: list[i].text });
        var count = p.columns.length * (parseInt(field('objectRows').value, 10) || 1);
        // the cells of a saved table stay as they are
        if (o.id < 0) {
          p.rows = count / (p.columns.length || 1);
          o.fields = [];
          for (i = 0; i < count; i++) { var cell = newField('TextBoxField', o.objectKey + '-' + (i + 1)); cell.position = i + 1; o.fields.push(cell); }
        }
      }
      store();
      show();
    }
    // the divisions of the chosen department (hfDivisionsJson), the template's own chosen (hfSelectedDivisionId)
    function showDivisions() {
      var departmentId = field('<%= ddlDepartment.ClientID %>').value;
      var divisions = JSON.parse(field('<%= hfDivisionsJson.ClientID %>').value || '[]');
      var list = field('<%= ddlDivision.ClientID %>');
      var chosen = list.value || field('<%= hfSelectedDivisionId.ClientID %>').value;
      list.innerHTML = '<option value="">All divisions</option>';
      for (var i = 0; i < divisions.length; i++) {
        if (String(divisions[i].deptId) != departmentId) continue;
        var option = document.createElement('option');
        option.value = divisions[i].id;
        option.textContent = divisions[i].name;
        if (String(divisions[i].id) == chosen) option.selected = true;
        list.appendChild(option);
      }
    }
    field('<%= ddlDepartment.ClientID %>').addEventListener('change', showDivisions);
    showDivisions();
    store();
    show();
  </script>
  <asp:PlaceHolder ID="phPreviewLauncher" runat="server" Visible="false"><a href="../Admin/Evaluations/Preview.aspx?evaluationId=<%= hfFormId.Value %>" target="_blank">Open the preview</a></asp:PlaceHolder>
</asp:Content>
