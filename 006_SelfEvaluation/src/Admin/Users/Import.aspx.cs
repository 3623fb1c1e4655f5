/*
 * Moves users between the database and an Excel workbook laid out with the same columns in both
 * directions. Import's button handler opens an uploaded workbook and makes two passes over the
 * data rows of its first worksheet. The first pass creates or updates each user from columns A–P
 * and AA. The second pass rebuilds each user's "Primary" workflow steps from the delegate logins
 * in columns Q–Z. Both passes run inside one unit of work that is committed at the end. Export
 * filters users by optional department, division, subdivision and name values from the query
 * string and streams them as an .xlsx download in that layout, so an exported file can be edited
 * and imported again.
 */
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelfEvaluation.Admin.Users
{
    public partial class Import : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }


        protected void btnImportUsers_Click(object sender, EventArgs e)
        { 
            // Page.IsValid reflects the page's validators. When it is false, nothing is read and
            // the input form stays visible.
            if (Page.IsValid)
            {
                var userRepo = new UserRepository();
                var departmentRepo = new DepartmentRepository();
                var divisonRepo = new DivisionRespository();
                var subdivisionRepo = new SubdivisionRespository();
                
                var workflowStepRepo = new WorkflowStepRepository();

                // The workbook is opened straight from the uploaded stream, and only its first
                // worksheet is used.
                var userWorkbook = new ClosedXML.Excel.XLWorkbook(fuUserFile.FileContent);

                var userWorksheet = userWorkbook.Worksheets.FirstOrDefault();
                                                
                using (var uow = UnitOfWork.Start())
                {
                    //Create Users
                    foreach (var row in userWorksheet.Rows().Skip(1))
                    {
                        // Row 1 is a header row and is skipped. Column A holds the login that
                        // identifies the user: a known login updates that user, and an unknown one
                        // creates a new user.
                        var username = row.Cell("A").Value.ToString();
                        string parsedString;

                        var user = userRepo.GetByLogin(username);
                        if (user == null)
                        {
                            user = new Domain.Entities.User();
                            user.Login = username;
                        }
                        // Each optional column overwrites its field only when TryGetValue
                        // succeeds. Otherwise the stored value is kept, so partial sheets can
                        // update a few fields.
                        if(row.Cell("B").TryGetValue<string>(out parsedString)) user.Email = parsedString;
                        if(row.Cell("C").TryGetValue<string>(out parsedString)) user.EmployeeNumber = parsedString;
                        if(row.Cell("D").TryGetValue<string>(out parsedString)) user.FirstName = parsedString;
                        if(row.Cell("E").TryGetValue<string>(out parsedString)) user.MiddleName = parsedString;
                        if(row.Cell("F").TryGetValue<string>(out parsedString)) user.LastName = parsedString;

                        if (row.Cell("G").TryGetValue<string>(out parsedString))
                        {
                            // A user type is taken only if it exactly matches a role name
                            // configured in RoleSettings. An unknown value leaves UserType as it
                            // was, which for a new user means unset.
                            var userRoleExist = RoleSettings.Current.Roles.Cast<Role>().Any(r => r.Name == parsedString);
                            if (userRoleExist)
                            {
                                user.UserType = parsedString;
                            }
                        }
                        
                        if (row.Cell("H").TryGetValue<string>(out parsedString))
                        {
                            // The comparison ignores case: "Yes", "YES" and "yes" give true, and
                            // any other text gives false.
                            user.CanBeLinkedUser = parsedString.ToLower() == "yes" ? true : false;
                        }

                        if (row.Cell("I").TryGetValue<string>(out parsedString))
                        {
                            // This is parsed the same way as column H, and it mirrors the
                            // "Yes"/"No" text that Export writes.
                            user.ExcludeFromWorkflow = parsedString.ToLower() == "yes" ? true : false;
                        }

                        if(row.Cell("J").TryGetValue<string>(out parsedString)) user.EvaluationRequired = parsedString;
                        if(row.Cell("K").TryGetValue<string>(out parsedString)) user.EvaluationNotRequiredReason = parsedString;
                        if(row.Cell("L").TryGetValue<string>(out parsedString)) user.EvaluationNotRequiredOther = parsedString;

                        if (row.Cell("M").TryGetValue<string>(out parsedString))
                        {
                            // Departments, divisions and subdivisions are looked up by name, not
                            // id, matching the names Export writes in columns M, N and O.
                            var department = departmentRepo.GetByName(parsedString);
                            user.Department = department;
                        }

                        if (row.Cell("N").TryGetValue<string>(out parsedString))
                        {
                            var division = divisonRepo.GetByName(parsedString);
                            user.PrimaryDivision = division;
                        }

                        if (row.Cell("O").TryGetValue<string>(out parsedString))
                        {
                            var subdivsion = subdivisionRepo.GetByName(parsedString);
                            user.PrimarySubdivision = subdivsion;
                        }

                        if(row.Cell("P").TryGetValue<string>(out parsedString)) user.HmsRank = parsedString;
                        if(row.Cell("AA").TryGetValue<string>(out parsedString)) user.ReviewType = parsedString;

                        //Save User
                        if (user.UserType.IsNotNullOrEmpty())
                        {
                            // Users whose UserType is still null or empty are not saved. One
                            // example is a new login whose column G is blank or names no
                            // configured role.
                            userRepo.Save(user);
                        }

                        
                    }

                    //Create Work Flow Steps
                    foreach (var row in userWorksheet.Rows().Skip(1))
                    {
                        // This second pass starts only after every row has been handled above, so
                        // a delegate named in Q–Z can be found even when that user's own row comes
                        // later in the sheet.
                        var username = row.Cell("A").Value.ToString();

                        var user = userRepo.GetByLogin(username);
                        if (user == null)
                        {
                            // Rows whose login finds no user are skipped, such as a new login that
                            // was not saved in the first pass.
                            continue;
                        }
                        
                        // The role's WorkflowRights decides below whether this user gets any
                        // steps.
                        var role = RoleSettings.For(user.UserType);
                        var position = 1;

                        // This is called before the condition below, so it runs even for users who
                        // then get no new steps. The numbering of the new steps starts again from
                        // 1.
                        workflowStepRepo.DeleteAllForUser(user.Id, "Primary");

                        //Save the self as 1st step
                        if (role.WorkflowRights.SubmitsResponse && user.EvaluationRequired == "Yes")
                        {
                            // The user is their own first step, at position 1. This happens only
                            // when the role submits responses and column J is exactly "Yes"; this
                            // check is case-sensitive, unlike H and I.
                            user.WorkflowSteps.Add(new WorkflowStep() { WorkflowType = "Primary", WorkflowUser = user, StepUser = user, Position = position });
                            position++;

                            //Save other steps

                            List<string> stepAlphabets = new List<string>() { "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

                            // Columns Q to Z are read in order. A blank cell or a login with no
                            // user is skipped without using a position, so the steps are numbered
                            // without gaps. For example, Q blank, R a known login, S an unknown
                            // login and T a known login give positions 2 and 3 to the R and T
                            // users.
                            foreach (var stepName in stepAlphabets)
                            {
                                string parsedString = string.Empty;

                                if (row.Cell(stepName).TryGetValue<string>(out parsedString) && parsedString.IsNotNullOrEmpty())
                                {
                                    var stepUser = userRepo.GetByLogin(parsedString);
                                    if (stepUser == null) continue;

                                    user.WorkflowSteps.Add(new WorkflowStep() { WorkflowType = "Primary", WorkflowUser = user, StepUser = stepUser, Position = position });
                                    position++;
                                }

                            }

                            // Saves the user with the new step list. Users who fail the role or
                            // evaluation check are not saved again in this pass.
                            userRepo.Save(user);
                        }
                    }


                    // A single commit covers both passes, so the users and their workflow steps
                    // are written together.
                    uow.Commit();
                }

                // Switches from the upload form to the results panel once the import has finished.
                pnlInputForm.Visible = false;
                pnlResults.Visible = true;
            }

        }


        
    }


    public partial class Export : System.Web.UI.Page
    {

        /// <summary>
        /// These are optional filters from the query string. They are passed to
        /// UserRepository.GetAll, and UnitName also uses the three ids to name the download.
        /// </summary>
        private int? _departmentId;
        private int? _divisionId;
        private int? _subdivisionId;
        private string _nameFilter;

        protected override void OnInit(EventArgs e)
        {

            // Each filter is set only when its query value is present; otherwise it stays null.
            if (Request.QueryString["departmentId"].IsNotNullOrEmpty()) _departmentId = Request.QueryString["departmentId"].ToNullableInt();
            if (Request.QueryString["divisionId"].IsNotNullOrEmpty()) _divisionId = Request.QueryString["divisionId"].ToNullableInt();
            if (Request.QueryString["subdivisionId"].IsNotNullOrEmpty()) _subdivisionId = Request.QueryString["subdivisionId"].ToNullableInt();
            if (Request.QueryString["nameFilter"].IsNotNullOrEmpty()) _nameFilter = Request.QueryString["nameFilter"];

            base.OnInit(e);
        }

        /// <summary>
        /// This builds the workbook and writes it straight to the response instead of rendering
        /// page markup.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            var userRepo = new UserRepository();
            var userList = userRepo.GetAll(_departmentId, _divisionId, _subdivisionId, _nameFilter);

            var userWorkbook = new ClosedXML.Excel.XLWorkbook();
            var userWorksheet = userWorkbook.Worksheets.Add("Users");

            //Header 
            userWorksheet.Cell("A1").Value = "Username";
            // The header columns use the letters Import reads: A–P for user fields, Q–Z for ten
            // delegates, and AA for the review type.
            userWorksheet.Cell("B1").Value = "Email";
            userWorksheet.Cell("C1").Value = "Employee #";
            userWorksheet.Cell("D1").Value = "First Name";
            userWorksheet.Cell("E1").Value = "Middle Name/Initial";
            userWorksheet.Cell("F1").Value = "Last Name";
            userWorksheet.Cell("G1").Value = "User Type";
            userWorksheet.Cell("H1").Value = "Eligible To Be Delegate";
            userWorksheet.Cell("I1").Value = "Exclude From Workflow";
            userWorksheet.Cell("J1").Value = "Evaluation Required";
            userWorksheet.Cell("K1").Value = "Reason For Exclusion";
            userWorksheet.Cell("L1").Value = "Reason For Exclusion Details";
            userWorksheet.Cell("M1").Value = "Department";
            userWorksheet.Cell("N1").Value = "Division";
            userWorksheet.Cell("O1").Value = "Subdivision";
            userWorksheet.Cell("P1").Value = "ELREREX Job Title";
            userWorksheet.Cell("Q1").Value = "Delegate 1";
            userWorksheet.Cell("R1").Value = "Delegate 2";
            userWorksheet.Cell("S1").Value = "Delegate 3";
            userWorksheet.Cell("T1").Value = "Delegate 4";
            userWorksheet.Cell("U1").Value = "Delegate 5";
            userWorksheet.Cell("V1").Value = "Delegate 6";
            userWorksheet.Cell("W1").Value = "Delegate 7";
            userWorksheet.Cell("X1").Value = "Delegate 8";
            userWorksheet.Cell("Y1").Value = "Delegate 9";
            userWorksheet.Cell("Z1").Value = "Delegate 10";
            userWorksheet.Cell("AA1").Value = "Review Type";

            //Add Rows
            int currentRowIndex = 2;
            // Data starts at row 2, under the header, and currentRowIndex moves down one row per
            // user.
            foreach (var user in userList)
            {
                userWorksheet.Cell("A" + currentRowIndex.ToString()).Value = user.Login;
                userWorksheet.Cell("B" + currentRowIndex.ToString()).Value = user.Email;
                userWorksheet.Cell("C" + currentRowIndex.ToString()).Value = user.EmployeeNumber;
                userWorksheet.Cell("D" + currentRowIndex.ToString()).Value = user.FirstName;
                userWorksheet.Cell("E" + currentRowIndex.ToString()).Value = user.MiddleName;
                userWorksheet.Cell("F" + currentRowIndex.ToString()).Value = user.LastName;
                userWorksheet.Cell("G" + currentRowIndex.ToString()).Value = user.UserType;
                // Booleans are written as "Yes"/"No", which Import's case-insensitive check turns
                // back into true/false.
                userWorksheet.Cell("H" + currentRowIndex.ToString()).Value = user.CanBeLinkedUser ? "Yes" : "No";
                userWorksheet.Cell("I" + currentRowIndex.ToString()).Value = user.ExcludeFromWorkflow ? "Yes" : "No";
                userWorksheet.Cell("J" + currentRowIndex.ToString()).Value = user.EvaluationRequired;
                userWorksheet.Cell("K" + currentRowIndex.ToString()).Value = user.EvaluationNotRequiredReason;
                userWorksheet.Cell("L" + currentRowIndex.ToString()).Value = user.EvaluationNotRequiredOther;
                // A missing department, division or subdivision leaves its cell empty.
                if(user.Department != null) userWorksheet.Cell("M" + currentRowIndex.ToString()).Value = user.Department.Name;
                if (user.PrimaryDivision != null) userWorksheet.Cell("N" + currentRowIndex.ToString()).Value = user.PrimaryDivision.Name;
                if (user.PrimarySubdivision != null) userWorksheet.Cell("O" + currentRowIndex.ToString()).Value = user.PrimarySubdivision.Name;
                userWorksheet.Cell("P" + currentRowIndex.ToString()).Value = user.HmsRank;
                userWorksheet.Cell("AA" + currentRowIndex.ToString()).Value = user.ReviewType;


                // Position 1 is the user's own step and is not exported. Positions 2–11 map to
                // columns Q–Z, the reverse of Import's numbering, so position 2 goes to Q and
                // position 5 to T.
                foreach (var step in user.WorkflowSteps.Where(s => s.Position > 1 && s.WorkflowType == "Primary"))
                {
                    var cellName = "";

                    switch (step.Position)
                    {
                        case 2: cellName = "Q"; break;
                        case 3: cellName = "R"; break;
                        case 4: cellName = "S"; break;
                        case 5: cellName = "T"; break;
                        case 6: cellName = "U"; break;
                        case 7: cellName = "V"; break;
                        case 8: cellName = "W"; break;
                        case 9: cellName = "X"; break;
                        case 10: cellName = "Y"; break;
                        case 11: cellName = "Z"; break;

                    }

                    
                    userWorksheet.Cell(cellName + currentRowIndex.ToString()).Value = step.StepUser.Login;
                }
                currentRowIndex++;
            }

            //Formatting
            userWorksheet.Row(1).Style.Font.Bold = true;
            userWorksheet.Row(1).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.LightGray;
            userWorksheet.SheetView.FreezeRows(1);
            // Fits the column widths to their content across A to AH.
            userWorksheet.Columns("A", "AH").AdjustToContents();

            //Export to Excel file
            Response.Clear();
            // Buffering holds the output, so the Content-Length header can still be added after
            // the workbook bytes are written.
            Response.Buffer = true;
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            // The file name is UnitName() plus ".xlsx", for example "All.xlsx" when no filter id
            // was given.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + UnitName() + ".xlsx");

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                // The workbook is saved to memory first, so its byte length is known for the
                // Content-Length header.
                userWorkbook.SaveAs(memoryStream);
                memoryStream.WriteTo(Response.OutputStream);
                Response.AddHeader("Content-Length", memoryStream.Length.ToString());
                memoryStream.Close();
            }

            Response.Flush();
            // Response.End stops the request after the file, so no page markup follows the
            // workbook bytes.
            Response.End();

            base.OnLoad(e);
        }


        /// <summary>
        /// The department id takes precedence over the division id, and the division id over the
        /// subdivision id. If no id was given, the result is "All". For example, with both
        /// departmentId and divisionId given, the department's name is returned.
        /// </summary>
        protected string UnitName()
        {

            if (_departmentId.HasValue) {

                var departmentRepo = new DepartmentRepository();
                var department = departmentRepo.GetById(_departmentId.Value);
                return department.Name;

            }
            else if (_divisionId.HasValue)
            {

                var divisonRepo = new DivisionRespository();
                var division = divisonRepo.GetById(_divisionId.Value);
                return division.Name;

            }
            else if (_subdivisionId.HasValue)
            {

                var subdivisonRepo = new SubdivisionRespository();
                var subdivison = subdivisonRepo.GetById(_subdivisionId.Value);
                return subdivison.Name;

            }
            else
            {
                return "All";
            }
        }
    }

}
