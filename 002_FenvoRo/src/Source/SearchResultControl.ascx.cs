/*
 * Manages a recipient list (the "shopping cart") kept in session and lets the user take or upload
 * a photo of one selected user. The cart is a DataTable held in the session's UserVariables. The
 * add and remove handlers collect the checked grid rows through SaveCheckboxes, store them in
 * Session["SelectedIDs"], and merge or delete them by UserName. ShowShoppingCartMethod renders the
 * cart into SearchDataList. For photos, TakePhotoUpload stores the chosen user name in
 * Session["TakePhotoUserName"] and prepares the upload dialog; btnUsePhoto_Click and
 * radUploadForm_FileUploaded later read that value and write a file under the approved or pending
 * folder of the site's AppSelfieUNC path while impersonating a configured domain account.
 * ShowErrorHandler fills localized message labels and opens the error window for both flows.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using AjaxControlToolkit;
using System.Diagnostics;

using static FenvoRo.Global_asax;
using System.Threading.Tasks;
using System.Resources;


namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Builds a fresh table with the search-result columns from the cart rows, mapping cart
        /// columns UserName, Name and Type onto LOGIN, DISPLAYNAME and TYPE. It then binds that
        /// table to the grid and resets every selection control, so the grid shows the cart instead
        /// of search hits.
        /// </summary>
        private void ShowShoppingCartMethod()
        {
            // Session["UserVariables"] must be set; the "as" cast yields null for a missing value,
            // and the .ShoppingCart access then throws.
            DataTable Source = (Session["UserVariables"] as UserVariables).ShoppingCart;
            // The Message and Icon columns are added so the grid's item template finds them; rows
            // built here leave both empty.
            DataTable SearchResult = Global_asax.DefineSearchDataTable("");
            SearchResult.Columns.Add(new DataColumn("Message", typeof(string)));
            SearchResult.Columns.Add(new DataColumn("Icon", typeof(string)));

            if (Source != null)
            {
                foreach (DataRow sourceRow in Source.Rows)
                {
                    DataRow searchResultRow = SearchResult.NewRow();
                    searchResultRow["LOGIN"] = sourceRow["UserName"];
                    searchResultRow["DISPLAYNAME"] = sourceRow["Name"];
                    searchResultRow["TYPE"] = sourceRow["Type"];
                    // Each type code maps to a translated group name; any code other than A, E or
                    // S leaves TypeName as DBNull.
                    switch(sourceRow["Type"].ToString())
                    {
                        case "A":
                            searchResultRow["TypeName"] = GetTranslationText("courses");
                            break;
                        case "E":
                            searchResultRow["TypeName"] = GetTranslationText("employees");
                            break;
                        case "S":
                            searchResultRow["TypeName"] = GetTranslationText("students");
                            break;
                    }
                    // Names over 60 characters are cut to their first 60 characters plus "...", so
                    // a 75-character name becomes 63 characters; a name of exactly 60 characters
                    // is kept whole.
                    searchResultRow["ShortDisplayName"] = sourceRow["Name"].ToString().Length > 60 ? sourceRow["Name"].ToString().Substring(0, 60) + "..." : sourceRow["Name"].ToString();
                    SearchResult.Rows.Add(searchResultRow);
                }
            }

            // Orders the rows by the grid's current sort expression, so the cart keeps the same
            // ordering the user chose for search results.
            DataView dv = SetDataView(dataBindGrid.Sort, SearchResult, true);

            SearchDataList.DataSource = dv;
            SearchDataList.DataBind();

            // Display the grid                    
            SearchDataList.Visible = true;
            SetPageTextInfo(SearchDataList, false, false, false);

            // The text around the count switches from search wording to cart wording.
            searchResultPrefixLbl.Text = GetTranslationText("your_list_contains");
            searchResultPostfixLbl.Text = " " + GetTranslationText("recipients");

            // Disable select all links
            A1.Disabled = true;
            A2.Disabled = true;

            // Hide ShowAll and Hide image
            A1_image.Visible = false;
            A2_image.Visible = false;

            // Every checkbox is cleared and hiddenCatIDs is emptied to match, so a selection from
            // the previous view is not carried into the cart view.
            foreach (DataListItem dataItem in SearchDataList.Items)
            {
                ((CheckBox)dataItem.FindControl("Selected")).Checked = false;
            }

            // Empty the hidden CheckBox list field
            hiddenCatIDs.Text = "";
        }

        /// <summary>
        /// SaveCheckboxes fills SearchResult with the checked rows and returns their ids as a
        /// string. An empty string means nothing was checked: the cart is left untouched, though
        /// Session["SelectedIDs"] is still replaced.
        /// </summary>
        private void AddToShoppingCart_Click()
        {
            DataTable SearchResult = Global_asax.Init_ResultView();

            hiddenCatIDs.Text = SaveCheckboxes(SearchResult, SearchDataList, true);

            Session["SelectedIDs"] = SearchResult;

            // Nothing selected...
            if (String.IsNullOrEmpty(hiddenCatIDs.Text))
                return;

            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            // On the first add, the selection table itself becomes the cart, so its schema (Type,
            // UserName, Name) defines the cart's columns from then on.
            if (UserVariables.ShoppingCart == null)
            {
                UserVariables.ShoppingCart = SearchResult;
            }
            else
            {
                // Add the marked rows to the current recipients
                foreach (DataRow rSelected in SearchResult.Rows)
                {
                    // Duplicates are detected by an exact, case-sensitive string match on
                    // UserName: selecting "jdoe" again is skipped, but "JDoe" would be added as a
                    // new row.
                    var existCheck = UserVariables.ShoppingCart.Rows.Cast<DataRow>().Any(dtRow => dtRow["UserName"].ToString() == rSelected["UserName"].ToString());
                    if (!existCheck)
                    {
                        // Only Type, UserName and Name are copied; any other cart column keeps its
                        // default value.
                        DataRow rShoppingCart = UserVariables.ShoppingCart.NewRow();

                        rShoppingCart["Type"] = (rSelected["Type"]);
                        rShoppingCart["UserName"] = (rSelected["UserName"]);
                        rShoppingCart["Name"] = rSelected["Name"];
                        UserVariables.ShoppingCart.Rows.Add(rShoppingCart);

                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection step as AddToShoppingCart_Click. If nothing is checked, it only
        /// raises the ShowShoppingCart flag, so the cart view stays on screen.
        /// </summary>
        private void RemoveFromShoppingCart_Click()
        {
            DataTable SearchResult = Global_asax.Init_ResultView();

            hiddenCatIDs.Text = SaveCheckboxes(SearchResult, SearchDataList, true);

            Session["SelectedIDs"] = SearchResult;

            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            if (string.IsNullOrWhiteSpace(hiddenCatIDs.Text))
            {
                UserVariables.ShowShoppingCart = true;
                return;
            }
            // Remove the marked rows from the current recipients
            if (UserVariables.ShoppingCart == null || UserVariables.ShoppingCart.Rows.Count == 0)
                return;
            else
            {
                // Every selected UserName must already be in the cart; First throws
                // InvalidOperationException if a selected row has no match.
                foreach (DataRow rSelected in SearchResult.Rows)
                {
                    UserVariables.ShoppingCart.Rows.Remove(
                            UserVariables.ShoppingCart.Rows.Cast<DataRow>().First(dtRow =>
                                dtRow["UserName"].ToString() == rSelected["UserName"].ToString()));

                }
            }

            // An emptied cart is set back to null. ShowShoppingCart_Click then returns early and
            // the next add starts a new cart. The show flag is not raised in this branch.
            if (UserVariables.ShoppingCart.Rows.Count == 0)
            {
                UserVariables.ShoppingCart = null;
                hiddenCatIDs.Text = "";
            }
            else
            {
                UserVariables.ShowShoppingCart = true;
            }
        }

        /// <summary>
        /// Switches the page from search mode to cart mode. Session["Precise"] is reset to 0 even
        /// when there is no cart; with a cart, it raises the flag and clears the search text, the
        /// drill-down and precise options, and the search scope and object.
        /// </summary>
        private void ShowShoppingCart_Click()
        {
            Session["Precise"] = 0;

            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            if (UserVariables.ShoppingCart == null)
            {
                return;
            }

            UserVariables.ShowShoppingCart = true;
            GetSearchText().Text = "";
            DrillDown.Checked = false;
            Precise.Checked = false;
            dataBindGrid.SearchScope = "";
            dataBindGrid.SearchObject = "";
        }


        /// <summary>
        /// Impersonates the site's configured domain account and checks that outputPath is writable
        /// by creating and deleting an empty file. It then decodes the bytes and saves them as
        /// JPEG, replacing any file at that path. It returns false only when that check fails,
        /// after showing the error; decode and save exceptions pass to the caller, which catches
        /// them.
        /// </summary>
        public bool SaveImage(byte[] imageBytes, String outputPath)
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            // If GetDomainAccount returns null, an empty DomainAccount is used, so the
            // impersonation is still attempted with blank credentials.
            var domainAccount = userManagement.GetDomainAccount(WebSiteSettings[userVariables.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();
            var _impossonateUser = new UserManagement.ImpersonateUser(domainAccount.Username, domainAccount.Password, domainAccount.Domain, Impersonation.LogonType.NewCredentialsSameToken);
            if (_impossonateUser != null)
            {
                try
                {
                // Convert byte[] to Image
                using (var memory_stream = new MemoryStream(imageBytes)) // Original image
                {
                    try
                    {
                        // The write-then-delete check runs under the impersonated identity, so a
                        // permission error is reported before any decoding happens; it also
                        // removes a previous picture at the same path.
                        System.IO.File.WriteAllText(outputPath, "");
                        System.IO.File.Delete(outputPath);
                    }
                    catch (Exception ex)
                    {
                        ShowErrorHandler(new UMSException(UMSExceptionCode.UnknownErrorSaving, ex));
                        return false;
                    }

                    // Image.FromStream throws ArgumentException for bytes that are not an image;
                    // only a finally block surrounds this call, so the exception reaches
                    // btnUsePhoto_Click. GDI+ needs the stream open while the image is used, which
                    // the using block guarantees through the Save call.
                    System.Drawing.Image image = System.Drawing.Image.FromStream(memory_stream);

                    // The image is re-encoded as JPEG whatever its source format, so the PNG from
                    // the camera ends up as a .jpg file.
                    image.Save(outputPath, ImageFormat.Jpeg);

                }
                }
                finally
                {
                // Impersonation ends in finally, so later code runs under the normal identity even
                // when the save throws.
                _impossonateUser.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Handles a camera capture delivered in aspPhoto as a PNG data URL. It checks the target
        /// user, rejects the blank-capture literal, optionally renames through GetCPR, validates
        /// and decodes the base64, picks the folder, and saves the file.
        /// </summary>
        protected void btnUsePhoto_Click(object sender, EventArgs e) // this is called when we are using a base64 image
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"]; // Get our userVariables object from Session

            // Set by TakePhotoUpload on an earlier request; it is missing if the photo dialog was
            // not opened through that method.
            string userName = Convert.ToString(Session["TakePhotoUserName"]);
            if (string.IsNullOrWhiteSpace(userName))
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.UnknownErrorSaving)); // We could not fix the file name!
                return;
            }

            // This is an exact string comparison with one fixed literal, so any other data, even a
            // visually empty image encoded differently, passes this check.
            if (aspPhoto.Value == "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAASwAAACWCAYAAABkW7XSAAAEaUlEQVR4Xu3UAQkAMAwDwdW/k5rcYC4ergrCpWR29x5HgACBgMAYrEBLIhIg8AUMlkcgQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEHjr+8DkBQk1VgAAAABJRU5ErkJggg==") // This means our picture was empty
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.StudentNotSelected));
                return;
            }

            if (WebSiteSettings[userVariables.WebSiteID].SavePicturesWithSSN)
            {
                // Task.Run runs GetCPR off the request's synchronization context, so blocking on
                // GetResult does not wait on the thread the continuation needs; the result
                // replaces the user name as the file name.
                userName = Task.Run(async () => await GetCPR(userName)).GetAwaiter().GetResult();
            }

            try
            {
                // Only the PNG data-URL prefix is stripped; a JPEG data URL would keep its prefix
                // and fail the validation below.
                string base64String = aspPhoto.Value.Replace("data:image/png;base64,", ""); // We need to remove some elements first.

                if (!IsValidBase64String(base64String)) // Check if the base64 string is valid
                {
                    ShowErrorHandler(new UMSException(UMSExceptionCode.InvalidImageData));
                    return; // Handle invalid or corrupted data
                }

                string path = "";
                // The auto-approve setting decides between the approved and pending subfolders.
                // The path is plain string concatenation, so AppSelfieUNC must end in a backslash:
                // for user jdoe it yields AppSelfieUNC + "approved\jdoe.jpg".
                if (WebSiteSettings[userVariables.WebSiteID].AppSelfieAutoApprovePictures)
                {
                    path = WebSiteSettings[userVariables.WebSiteID].AppSelfieUNC + "approved\\";
                }
                else
                {
                    path = WebSiteSettings[userVariables.WebSiteID].AppSelfieUNC + "pending\\";
                }

                // The string was validated above, so this decode does not throw FormatException
                // here.
                byte[] imageBytes = Convert.FromBase64String(base64String);


                // SaveImage has already shown its own error when it returns false, so only the
                // success case is reported here.
                if (SaveImage(imageBytes, (path + userName + ".jpg")))
                {
                    // Success is routed through ShowErrorHandler with the PictureSaved code, which
                    // shows the saved message instead of an error.
                    ShowErrorHandler(new UMSException(UMSExceptionCode.PictureSaved));
                }
            }
            catch (Exception ex)
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.UnknownErrorSaving, ex));
            }
        }

        /// <summary>
        /// Handles a file sent through the upload control. It saves e.File into TargetFolder, which
        /// LoadPhotoUpdateService set, named after the target user or the GetCPR value and keeping
        /// the uploaded extension.
        /// </summary>
        protected void radUploadForm_FileUploaded(object sender, Telerik.Web.UI.FileUploadedEventArgs e) // this is called when we are using an uploaded image
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"]; // Get our userVariables object from Session

            string targetusername = Convert.ToString(Session["TakePhotoUserName"]);
            if(string.IsNullOrWhiteSpace(targetusername))
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.UnknownErrorSaving)); // targetusername is null!
                return;
            }

            try
            {
                // Each iteration saves e.File, the file this event was raised for, rather than the
                // loop variable; with MaxFileInputsCount set to 1 this amounts to a single save.
                foreach (Telerik.Web.UI.UploadedFile file in radUploadForm.UploadedFiles)
                {
                    FileInfo fi = new FileInfo(radUploadForm.TargetFolder + targetusername + e.File.GetExtension());

                    // Impersonation is set up and released for each iteration, around the save
                    // only.
                    var domainAccount = userManagement.GetDomainAccount(WebSiteSettings[userVariables.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();
                    var _impossonateUser = new UserManagement.ImpersonateUser(domainAccount.Username, domainAccount.Password, domainAccount.Domain, Impersonation.LogonType.NewCredentialsSameToken);
                    if (_impossonateUser != null)
                    {
                        try
                        {
                        if (WebSiteSettings[userVariables.WebSiteID].SavePicturesWithSSN)
                        {
                            string SSN = Task.Run(async () => await GetCPR(targetusername)).GetAwaiter().GetResult();
                            // The second SaveAs argument true overwrites an existing picture of
                            // the same name.
                            e.File.SaveAs(radUploadForm.TargetFolder + SSN + e.File.GetExtension(), true);
                        }
                        else
                        {
                            e.File.SaveAs(radUploadForm.TargetFolder + targetusername + e.File.GetExtension(), true);
                        }
                        }
                        finally
                        {
                        _impossonateUser.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the GetCPR lookup or the impersonation, is shown as
                // UnknownErrorSaving with the inner exception's message as detail.
                ShowErrorHandler(new UMSException(UMSExceptionCode.UnknownErrorSaving, ex));
            }
        }

        private void ShowErrorHandler(UMSException umsException) // this method controls what label is shown where, as well as doing a little
                                                                // formatting of the messages back to English, when no translation exist for yet.
        {
            // The language is taken from the session's UserVariables.LanguageID. For each handled
            // code, the English text is set first and then overwritten for Danish, German,
            // Norwegian (both variants) and Faroese.
            LanguageCodes appLanguageCode = GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes((Session["UserVariables"] as UserVariables).LanguageID);
            switch (umsException.ExceptionCode)
            {
                // NoPictureTaken has no English default, so for English or any other unlisted
                // language the labels keep whatever text they showed before.
                case UMSExceptionCode.NoPictureTaken:
                    lblFullErrorDescription.Text = umsException.Message;
                    ibtnShowFullErrorDescription.Visible = false;
                    switch (appLanguageCode)
                    {
                        case LanguageCodes.Danish:
                            lblErrorHeadline.Text = "Ingen billede taget";
                            lblErrorDescription.Text = "Tag et billede før gemning.";
                            break;
                        case LanguageCodes.German:
                            lblErrorHeadline.Text = "Kein Bild";
                            lblErrorDescription.Text = "Machen Sie vor dem Speichern ein Foto.";
                            break;
                        case LanguageCodes.Norwegian:
                        case LanguageCodes.NorwegianNy:
                            lblErrorHeadline.Text = "Ikke noe bilde";
                            lblErrorDescription.Text = "Ta et bilde før du lagrer.";
                            break;
                        case LanguageCodes.Faroese:
                            lblErrorHeadline.Text = "Eingin mynd";
                            lblErrorDescription.Text = "Tak eina mynd áðrenn tú goymir.";
                            break;
                    }
                    break;
                case UMSExceptionCode.InvalidImageData:
                    lblFullErrorDescription.Text = umsException.Message;
                    ibtnShowFullErrorDescription.Visible = false;
                    lblErrorHeadline.Text = "Invalid Image Data";
                    lblErrorDescription.Text = "The provided image data is not a valid base64 string.";
                    switch (appLanguageCode)
                    {
                        case LanguageCodes.Danish:
                            lblErrorHeadline.Text = "Invalid billeddata";
                            lblErrorDescription.Text = "De angivne billeddata er ikke en gyldig base64-streng.";
                            break;
                        case LanguageCodes.German:
                            lblErrorHeadline.Text = "Ungültige Bilddaten";
                            lblErrorDescription.Text = "Die bereitgestellten Bilddaten sind keine gültige Base64-Zeichenfolge.";
                            break;
                        case LanguageCodes.Norwegian:
                        case LanguageCodes.NorwegianNy:
                            lblErrorHeadline.Text = "Ugyldige bildedata";
                            lblErrorDescription.Text = "De oppgitte bildedataene er ikke en gyldig base64-streng.";
                            break;
                        case LanguageCodes.Faroese:
                            lblErrorHeadline.Text = "Ógyldug myndadáta";
                            lblErrorDescription.Text = "Veittu myndadáturnar eru ikki ein gyldugur base64 strengur.";
                            break;
                    }
                    break;
                case UMSExceptionCode.PictureSaved:
                    lblFullErrorDescription.Text = umsException.Message;
                    ibtnShowFullErrorDescription.Visible = false;
                    lblErrorHeadline.Text = "Picture has been saved!";
                    lblErrorDescription.Text = "We have now saved the picture, and it will be synchronized, next time the service is running.";
                    switch (appLanguageCode)
                    {
                        case LanguageCodes.Danish:
                            lblErrorHeadline.Text = "Billedet er blevet gemt!";
                            lblErrorDescription.Text = "Vi har nu gemt billedet, og det vil blive synkroniseret, næste gang tjenesten kører.";
                            break;
                        case LanguageCodes.German:
                            lblErrorHeadline.Text = "Bild wurde gespeichert!";
                            lblErrorDescription.Text = "Wir haben das Bild nun gespeichert und es wird beim nächsten Ausführen des Dienstes synchronisiert.";
                            break;
                        case LanguageCodes.Norwegian:
                        case LanguageCodes.NorwegianNy:
                            lblErrorHeadline.Text = "Bildet er lagret!";
                            lblErrorDescription.Text = "Vi har nå lagret bildet, og det vil bli synkronisert neste gang tjenesten kjører.";
                            break;
                        case LanguageCodes.Faroese:
                            lblErrorHeadline.Text = "Myndin er goymd!";
                            lblErrorDescription.Text = "Vit hava nú goymt myndina, og hon verður synkroniserað, næstu ferð tænastan koyrir.";
                            break;
                    }
                    // Only PictureSaved and UnknownErrorSaving refresh ErrorUpdatePanel
                    // explicitly; the other codes depend on the panel being refreshed some other
                    // way.
                    ErrorUpdatePanel.Update();
                    break;
                case UMSExceptionCode.UnknownErrorSaving:
                    {
                        // The inner exception's message is preferred as detail. Only this code
                        // makes the full-description button visible.
                        lblFullErrorDescription.Text = umsException.InnerException?.Message ?? umsException.Message;
                        ibtnShowFullErrorDescription.Visible = true;
                        lblErrorHeadline.Text = "An error has appeared";
                        lblErrorDescription.Text = "An error has appeared, under the saving process. Try again.";
                        switch (appLanguageCode)
                        {
                            case LanguageCodes.Danish:
                                lblErrorHeadline.Text = "Der er opstået en fejl";
                                lblErrorDescription.Text = "Der er opstået en fejl under lagringsprocessen. Prøv igen.";
                                break;
                            case LanguageCodes.German:
                                lblErrorHeadline.Text = "Ein Fehler ist aufgetreten";
                                lblErrorDescription.Text = "Beim Speichern ist ein Fehler aufgetreten. Versuchen Sie es erneut.";
                                break;
                            case LanguageCodes.Norwegian:
                            case LanguageCodes.NorwegianNy:
                                lblErrorHeadline.Text = "Det har dukket opp en feil";
                                lblErrorDescription.Text = "En feil har dukket opp under lagringsprosessen. Prøv igjen.";
                                break;
                            case LanguageCodes.Faroese:
                                lblErrorHeadline.Text = "Ein feilur er komin fram.";
                                lblErrorDescription.Text = "Ein feilur er komin fram, undir bjargingartilgongdini. Royn aftur.";
                                break;
                        }
                        ErrorUpdatePanel.Update();
                        break;
                    }
                case UMSExceptionCode.StudentNotSelected:
                    lblFullErrorDescription.Text = umsException.Message;
                    ibtnShowFullErrorDescription.Visible = false;
                    lblErrorHeadline.Text = "User not selected";
                    lblErrorDescription.Text = "There is no user selected.";
                    switch (appLanguageCode)
                    {
                        case LanguageCodes.Danish:
                            lblErrorHeadline.Text = "Bruger ikke valgt";
                            lblErrorDescription.Text = "Der er ikke valgt nogen bruger.";
                            break;
                        case LanguageCodes.German:
                            lblErrorHeadline.Text = "Benutzer nicht ausgewählt";
                            lblErrorDescription.Text = "Es ist kein Benutzer ausgewählt.";
                            break;
                        case LanguageCodes.Norwegian:
                        case LanguageCodes.NorwegianNy:
                            lblErrorHeadline.Text = "Bruker ikke valgt";
                            lblErrorDescription.Text = "Det er ingen bruker valgt.";
                            break;
                        case LanguageCodes.Faroese:
                            lblErrorHeadline.Text = "Brúkari ikki valdur";
                            lblErrorDescription.Text = "Eingin brúkari er valdur";
                            break;
                    }
                    break;
            }

            // Runs for every code, including ones with no case above, in which case the window
            // opens with the previous labels. The page must host a RadAjaxManager, otherwise
            // GetCurrent returns null and this line throws.
            Telerik.Web.UI.RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + ErrorWindow.ClientID + "')");
        }
        /// <summary>
        /// Prepares the upload dialog for one user by loading a preview of the existing picture and
        /// configuring the upload control. The target folder follows the same auto-approve rule as
        /// btnUsePhoto_Click, so both ways of supplying a photo write to the same folder.
        /// </summary>
        public async Task LoadPhotoUpdateService(string UserName) // Called when we want to take a photo of a user, and upload it to Library, this is triggered from GridViewControl.ascx.cs
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]; // create a UserVariablesObject and set it to the Session object "UserVariables"

            // LoadTempImage returns either a base64 data URL or the regular user image, and both
            // are usable as ImageUrl.
            OldImage.ImageUrl = await LoadTempImage(UserName); ;

            this.radUploadForm.TemporaryFolder = "~/WelcomeModule/images/temp";
            if (WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                radUploadForm.TargetFolder = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\";
            }
            else
            {
                radUploadForm.TargetFolder = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\";
            }
            // Only .jpeg and .jpg uploads are accepted, and the same list feeds the file-picker
            // filter below.
            this.radUploadForm.AllowedFileExtensions = new[] { ".jpeg", ".jpg" };
            // A single file input, with HideFileInput set below, means each upload event carries
            // one file.
            this.radUploadForm.MaxFileInputsCount = Convert.ToInt32(1);
            this.radUploadForm.HideFileInput = true;
            this.radUploadForm.Localization.Select = "Choose picture";
            this.radUploadForm.FileFilters.Add(new Telerik.Web.UI.FileFilter("Images", radUploadForm.AllowedFileExtensions));
        }

        /// <summary>
        /// Builds the path of the user's stored picture in the approved or pending folder, named by
        /// user name or GetCPR value. It redraws the picture with a centered caption and returns
        /// the result as a JPEG data URL. If the file is missing or any step fails, it falls back
        /// to userManagement.GetImage; failures other than a missing file are also written to the
        /// event log.
        /// </summary>
        private async Task<string> LoadTempImage(string UserName)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]; // create a UserVariablesObject and set it to the Session object "UserVariables"

            try
            {
                string UserImagesPath;
                if (WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
                {
                    if (WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        var path = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                        var cpr = await GetCPR(UserName);
                        UserImagesPath = path + "approved\\" + cpr + ".jpg";
                    }
                    else
                    {
                        UserImagesPath = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + UserName + ".jpg";
                    }
                }
                else
                {
                    if (WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        var path = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                        var cpr = await GetCPR(UserName);
                        // The pending branch builds the same name pattern as the approved branch,
                        // only with the pending subfolder.
                        UserImagesPath = path = path + "pending\\" + cpr + ".jpg";
                    }
                    else
                    {
                        UserImagesPath = WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\" + UserName + ".jpg";
                    }
                }

                // The file is first read here, before impersonation starts; a missing file throws
                // FileNotFoundException, which the first catch turns into the regular image.
                System.Drawing.Image originalImage = System.Drawing.Image.FromFile(UserImagesPath);

                var domainAccount = userManagement.GetDomainAccount(WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();
                var _impossonateUser = new UserManagement.ImpersonateUser(domainAccount.Username, domainAccount.Password, domainAccount.Domain, Impersonation.LogonType.NewCredentialsSameToken);
                if (_impossonateUser != null)
                {
                    try
                    {
                    Bitmap myImage = new Bitmap(UserImagesPath);
                    // Drawing onto a new bitmap of the same size gives a copy not tied to the
                    // file, so the source bitmap can be disposed before returning.
                    Bitmap obj_Graphics = new Bitmap(myImage.Width, myImage.Height); // Create a new image
                    Graphics objGraphics = Graphics.FromImage(obj_Graphics);

                    objGraphics.SmoothingMode = SmoothingMode.AntiAlias; // Set our graphics object attributes

                    Rectangle BorderRect = new Rectangle(0, 0, myImage.Width, myImage.Height); // Decorate the image - draw the image inside the border

                    // The source is drawn at full size with no scaling: the source and destination
                    // rectangles both cover the whole image.
                    objGraphics.DrawImage(myImage, BorderRect, 0, 0, myImage.Width, myImage.Height, GraphicsUnit.Pixel);

                    StringFormat format = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
                    Rectangle rect = new Rectangle(0, 0, myImage.Width, myImage.Height);

                    // English users get "Waiting for approval." and every other language gets
                    // "Pending approval"; the caption is white 64-point bold Arial centered on the
                    // image, whatever the image's size.
                    if (UserVariablesObject.LanguageID == LanguageTypes.English) // English
                        objGraphics.DrawString("Waiting for approval.", new Font("Arial", 64, FontStyle.Bold), Brushes.White, rect, format);
                    else
                        objGraphics.DrawString("Pending approval", new Font("Arial", 64, FontStyle.Bold), Brushes.White, rect, format);

                    // Convert new image to base64 string in order to be able to show in page
                    MemoryStream ms = new MemoryStream();
                    // The output is always encoded as JPEG, so the data URL prefix below is fixed
                    // to image/jpeg.
                    obj_Graphics.Save(ms, ImageFormat.Jpeg);
                    string base64 = Convert.ToBase64String(ms.ToArray());

                    objGraphics.Dispose();
                    obj_Graphics.Dispose();
                    myImage.Dispose();
                    originalImage.Dispose();
                    // The data URL can be assigned directly to an ImageUrl without writing a
                    // temporary file.
                    return "data:image/jpeg;base64," + base64; // Return base64 string
                    }
                    finally
                    {
                    _impossonateUser.Dispose();
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // A missing picture is expected for users who have none yet, so it is not logged.
                return userManagement.GetImage(PictureTypes.User, UserName, true); // If the file is not found, it errors.
            }
            catch (Exception ex)
            {
                objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName() + ") Could not create TempImage - " + ex.Message, EventLogEntryType.Error);
                return userManagement.GetImage(PictureTypes.User, UserName, true); // Return normal photo
            }

            // Reached only when the try block finishes without returning, that is when the
            // impersonation object is null.
            return userManagement.GetImage(PictureTypes.User, UserName, true); // Return normal photo, if nothing else has been returned
        }
        /// <summary>
        /// Runs three checks in order: null or empty fails; the regex allows only A-Z, a-z, 0-9, +
        /// and / followed by at most three '='; then an actual decode must succeed. The regex
        /// rejects whitespace and the URL-safe '-' and '_', even though Convert accepts whitespace.
        /// </summary>
        public bool IsValidBase64String(string base64String)
        {
            if (string.IsNullOrEmpty(base64String))
            {
                return false;
            }

            // This checks for base64 pattern and padding.
            Regex regex = new Regex(@"^[a-zA-Z0-9\+/]*={0,3}$");
            if (!regex.IsMatch(base64String))
            {
                return false;
            }

            // This does the actual decoding in addition to checking the pattern.
            try
            {
                // The decode catches length and padding errors the regex misses: "abc" passes the
                // regex but fails here because its length is not a multiple of four, while "abc="
                // passes both. A string ending in three '=' passes the regex but is rejected here.
                Convert.FromBase64String(base64String);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        /// <summary>
        /// Starts the photo flow for a selection. More than one row shows the invalid-selection
        /// dialog; a single non-course row has its UserName stored in session, the dialog prepared,
        /// and the upload window opened. SelectedObjects must contain at least one row, since
        /// Rows[0] throws on an empty table.
        /// </summary>
        public async Task TakePhotoUpload(DataTable SelectedObjects)
        {
            if (SelectedObjects.Rows.Count > 1)
            {
                NoneSelectedHeaderLbl.Text = GetTranslationText("invalid_selection");
                NoneSelectedTextLbl.Text = GetTranslationText("you_can_only_edit_one_user_at_a_time");
                NoneSelectedDialog.Show();
                return;
            }
            
            var rSelected = SelectedObjects.Rows[0];
            // The type code is lowercased, so both "A" and "a" count as the course type that
            // ShowShoppingCartMethod labels "courses".
            var TYPE = rSelected["Type"].ToString().ToLower();

            if (TYPE == "a")
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.StudentNotSelected)); // You can not take a photo of a course!
                return;
            }

            string UserName = rSelected["UserName"].ToString();
            // Both save handlers run on later requests and read the target user from this session
            // value, not from the grid selection.
            Session["TakePhotoUserName"] = UserName;

            await LoadPhotoUpdateService(UserName);

            // The upload window opens only after LoadPhotoUpdateService has set the preview and
            // the target folder, so it shows the current picture.
            Telerik.Web.UI.RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadUploadPhoto.ClientID + "');");
        }
    }
}
