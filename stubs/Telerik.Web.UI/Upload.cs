// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the file upload and the file explorer. The upload renders a file input, takes the files
// the browser posts, checks their extensions, raises FileUploaded for each and saves them in
// TargetFolder; the file explorer lists the files of its first view path, lets them be
// downloaded and stores uploads in its first upload path.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class UploadedFile
    {
        private readonly HttpPostedFile file;

        internal UploadedFile(HttpPostedFile file) => this.file = file;

        /// <summary>The file's name without the folder the browser sent with it.</summary>
        public string FileName => Path.GetFileName(file.FileName);

        public int ContentLength => file.ContentLength;

        public string GetExtension() => Path.GetExtension(FileName);

        public void SaveAs(string fileName) => SaveAs(fileName, false);

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException("The file " + fileName + " exists.");
            file.SaveAs(fileName);
        }
    }

    public class UploadedFileCollection : List<UploadedFile> { }

    public class FileUploadedEventArgs : EventArgs
    {
        public FileUploadedEventArgs(UploadedFile file) => File = file;

        public UploadedFile File { get; }

        public bool IsValid { get; set; } = true;
    }

    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);

    public class FileFilter
    {
        public FileFilter(string description, string[] extensions)
        {
            Description = description;
            Extensions = extensions;
        }

        public string Description { get; }

        public string[] Extensions { get; }
    }

    public class UploadLocalization
    {
        public string Select { get; set; } = "Select";

        public string Remove { get; set; } = "Remove";
    }

    public class RadAsyncUpload : WebControl, IPostBackDataHandler
    {
        public RadAsyncUpload() : base(HtmlTextWriterTag.Span) { }

        public string TargetFolder { get; set; } = "";

        /// <summary>
        /// TemporaryFolder, HideFileInput, DisablePlugins and DisableChunkUpload are only stored;
        /// the library sends files in the background to the temporary folder before the post back,
        /// while this stub reads them from the ordinary form post.
        /// </summary>
        public string TemporaryFolder { get; set; } = "";

        public string[] AllowedFileExtensions { get; set; } = new string[0];

        public List<FileFilter> FileFilters { get; } = new List<FileFilter>();

        public UploadLocalization Localization { get; } = new UploadLocalization();

        /// <summary>How many files can be chosen at once; 0 for any number.</summary>
        public int MaxFileInputsCount { get; set; }

        public bool HideFileInput { get; set; }

        public bool DisablePlugins { get; set; }

        public bool DisableChunkUpload { get; set; }

        public AsyncUpload.MultipleFileSelection MultipleFileSelection { get; set; }

        public UploadedFileCollection UploadedFiles { get; } = new UploadedFileCollection();

        public event FileUploadedEventHandler FileUploaded;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page?.Form != null) Page.Form.Enctype = "multipart/form-data";
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Label);
            writer.WriteEncodedText(Localization.Select);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            var accept = AllowedFileExtensions.Concat(FileFilters.SelectMany(f => f.Extensions)).Distinct().ToArray();
            if (accept.Length > 0) writer.AddAttribute("accept", string.Join(",", accept));
            if (MaxFileInputsCount != 1 && MultipleFileSelection != AsyncUpload.MultipleFileSelection.Disabled)
                writer.AddAttribute("multiple", "multiple");
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Takes the posted files whose extension is allowed, as many as MaxFileInputsCount allows.</summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!Enabled) return false;
            UploadedFiles.Clear();
            var posted = Page.Request.Files;
            var files = Enumerable.Range(0, posted.Count).Where(i => posted.AllKeys[i] == UniqueID).Select(i => posted[i])
                .Where(f => f.ContentLength > 0 && !string.IsNullOrEmpty(f.FileName))
                .Select(f => new UploadedFile(f))
                .Where(f => AllowedFileExtensions.Length == 0 ||
                            AllowedFileExtensions.Any(x => string.Equals(x, f.GetExtension(), StringComparison.OrdinalIgnoreCase)));
            if (MaxFileInputsCount > 0) files = files.Take(MaxFileInputsCount);
            UploadedFiles.AddRange(files);
            return UploadedFiles.Count > 0;
        }

        public void RaisePostDataChangedEvent()
        {
            foreach (var file in UploadedFiles.ToList())
            {
                var args = new FileUploadedEventArgs(file);
                FileUploaded?.Invoke(this, args);
                if (!args.IsValid)
                {
                    UploadedFiles.Remove(file);
                    continue;
                }
                if (TargetFolder.Length > 0) file.SaveAs(Path.Combine(Folder(TargetFolder), file.FileName), true);
            }
        }

        /// <summary>A folder given as "~/..." lies in the site; any other is a path on disk.</summary>
        private string Folder(string folder) => folder.StartsWith("~") ? Page.Server.MapPath(folder) : folder;
    }

    public class FileExplorerConfiguration
    {
        public string[] ViewPaths { get; set; } = new string[0];

        public string[] UploadPaths { get; set; } = new string[0];

        public string[] DeletePaths { get; set; } = new string[0];

        public string[] SearchPatterns { get; set; } = { "*.*" };

        public int MaxUploadFileSize { get; set; } = 204800;

        public string ContentProviderTypeName { get; set; }
    }

    public class FileExplorerTreeView
    {
        internal FileExplorerTreeView()
        {
            var menu = new RadContextMenu();
            menu.Items.Add(new RadMenuItem { Text = "Delete", Value = "Delete" });
            menu.Items.Add(new RadMenuItem { Text = "NewFolder", Value = "NewFolder" });
            ContextMenus.Add(menu);
        }

        public List<RadContextMenu> ContextMenus { get; } = new List<RadContextMenu>();
    }

    /// <summary>
    /// A file browser over the folders of its Configuration: a grid of the files of the first
    /// view path with a link that downloads each, and an upload that stores files in the first
    /// upload path, no bigger than MaxUploadFileSize.
    /// </summary>
    public class RadFileExplorer : WebControl, INamingContainer, IPostBackEventHandler
    {
        /// <summary>
        /// This file explorer shows no folder tree, renders neither context menu, and its tool bar
        /// buttons do nothing; the library offers browsing, deleting, renaming and new folders.
        /// </summary>
        public RadFileExplorer() : base(HtmlTextWriterTag.Div)
        {
            Grid = new RadGrid { ID = "grid", AutoGenerateColumns = false };
            Grid.MasterTableView.Columns.Add(new GridTemplateColumn { UniqueName = "Name", HeaderText = "Name" });
            Grid.MasterTableView.Columns.Add(new GridBoundColumn { DataField = "Length", UniqueName = "Size", HeaderText = "Size" });
            Grid.MasterTableView.Columns.Add(new GridBoundColumn { DataField = "LastWriteTime", UniqueName = "Modified", HeaderText = "Modified" });
            Grid.NeedDataSource += (s, e) => Grid.DataSource = Files();
            Grid.ItemDataBound += (s, e) =>
            {
                if (e.Item is GridDataItem item)
                    item["Name"].Controls.Add(new HyperLink
                    {
                        Text = HttpUtility.HtmlEncode(((FileInfo)item.DataItem).Name),
                        NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, "Open$" + ((FileInfo)item.DataItem).Name)
                    });
            };
            AsyncUpload = new RadAsyncUpload { ID = "upload" };
            AsyncUpload.FileUploaded += (s, e) =>
            {
                e.IsValid = Configuration.UploadPaths.Length > 0 && e.File.ContentLength <= Configuration.MaxUploadFileSize;
                if (e.IsValid) e.File.SaveAs(Path.Combine(Configuration.UploadPaths[0], e.File.FileName), true);
            };
            ToolBar = new RadToolBar { ID = "toolbar" };
            ToolBar.Items.Add(new RadToolBarButton { Text = "Upload", Value = "Upload", CommandName = "Upload" });
            ToolBar.Items.Add(new RadToolBarButton { Text = "Delete", Value = "Delete", CommandName = "Delete" });
            GridContextMenu = new RadContextMenu { ID = "gridmenu" };
            foreach (var name in new[] { "Open", "Upload", "Delete", "Rename" })
                GridContextMenu.Items.Add(new RadMenuItem { Text = name, Value = name });
        }

        public FileExplorerConfiguration Configuration { get; } = new FileExplorerConfiguration();

        public RadGrid Grid { get; }

        public RadAsyncUpload AsyncUpload { get; }

        public RadToolBar ToolBar { get; }

        public RadContextMenu GridContextMenu { get; }

        public FileExplorerTreeView TreeView { get; } = new FileExplorerTreeView();

        public string Skin { get; set; }

        public RenderMode RenderMode { get; set; }

        public string Language { get; set; }

        public string LocalizationPath { get; set; }

        /// <summary>
        /// Only the first view path is listed, with no subfolders, and DeletePaths and
        /// ContentProviderTypeName are ignored; the library shows every view path and can use a
        /// custom content provider.
        /// </summary>
        private List<FileInfo> Files()
        {
            if (Configuration.ViewPaths.Length == 0 || !Directory.Exists(Configuration.ViewPaths[0])) return new List<FileInfo>();
            var folder = new DirectoryInfo(Configuration.ViewPaths[0]);
            return Configuration.SearchPatterns.SelectMany(p => folder.GetFiles(p)).GroupBy(f => f.Name).Select(g => g.First())
                .OrderBy(f => f.Name).ToList();
        }

        protected override void CreateChildControls()
        {
            Controls.Add(ToolBar);
            Controls.Add(Grid);
            Controls.Add(AsyncUpload);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        /// <summary>"Open$name" sends the file of that name from the first view path.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (!eventArgument.StartsWith("Open$")) return;
            var file = Files().FirstOrDefault(f => f.Name == eventArgument.Substring(5));
            if (file == null) return;
            var response = Page.Response;
            response.Clear();
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + file.Name + "\"");
            response.TransmitFile(file.FullName);
            response.End();
        }
    }
}

namespace Telerik.Web.UI.AsyncUpload
{
    public enum MultipleFileSelection { Disabled, Automatic }
}
