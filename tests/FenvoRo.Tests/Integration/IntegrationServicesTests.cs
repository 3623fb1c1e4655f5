/*
 * Tests that run the Boss, edCom and Intranote web service classes in process against an
 * IntegrationSite, which gives each test a fresh database and a made-up HttpContext. Each test
 * seeds rows, calls a service with a module's log-in and checks the returned lists. It then calls
 * site.Call() for a new request context before a second call that must be refused with the log-in
 * error code. The tester page test opens the administrator's page through AccountPages, runs its
 * button handler by name and reads the XML that a response filter captures. The shared
 * "Global_asax" collection keeps these classes from running at the same time, since they all set
 * static Global_asax state.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Integration
{
    // The services for the Boss, edCom and Intranote (DocuNote) systems: a system is let in by its module's web service
    // user (Boss 3, edCom 7, Intranote 8) and gets the users of the departments it asks for.
    [Collection("Global_asax")]
    public class IntegrationServicesTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every fact, so each test gets its own database, and
        /// Dispose removes it afterwards.
        /// </summary>
        private readonly IntegrationSite site = new IntegrationSite();

        public IntegrationServicesTests()
        {
            // IntegrationSite already adds users for modules 1, 2, 4, 5 and 6, so with these three
            // rows every module type from 1 to 8 has a web service user.
            site.Db.Execute("INSERT INTO WebLogins (UserName, Password, ModuleType) VALUES ('boss', 'pw3', 3), ('edcom', 'pw7', 7), ('intranote', 'pw8', 8);");
        }

        public void Dispose() => site.Dispose();

        [Fact]
        public void Boss_lists_the_students_of_the_departments_asked_for_and_refuses_a_wrong_password()
        {
            // The extra columns and values begin with a comma because AddUser appends them
            // straight after its fixed column and value lists.
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a", ", DepartmentCode, Department", ", 'D1', 'North'");
            site.AddUser("s2", 1, "0202022222", "Bo", "Dahl", "pupils", "1b", ", DepartmentCode, Department", ", 'D1', 'North'");
            site.AddUser("s3", 1, "0303033333", "Cia", "Eg", "pupils", "1c", ", DepartmentCode", ", 'D2'");
            // t1 is in D1 but has user type 0 and s3 is in D2, so the request for D1 students
            // should return only s1 and s2.
            site.AddUser("t1", 0, "0404044444", "Dan", "Fog", "staff", null, ", DepartmentCode", ", 'D1'");

            var result = new Boss().StudentPersonalInfo("boss", "pw3", new Boss.StudentRequest { AllUsers = true, Departments = { "D1" } });

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "s1", "s2" }, result.Students.Select(x => x.UserName));
            // DepartmentName comes from the Department column given to s1, not from the code D1.
            Assert.Equal(("Anna", "North"), (result.Students[0].GivenName, result.Students[0].DepartmentName));

            // Gives the second call its own HttpContext, as a separate web service request would
            // have.
            site.Call();
            var refused = new Boss().StudentPersonalInfo("boss", "wrong", new Boss.StudentRequest { AllUsers = true, AllDepartments = true });
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            // A refused log-in is reported through ErrCode and an empty list, not an exception.
            Assert.Empty(refused.Students);
        }

        [Fact]
        public void Boss_lists_only_the_users_whose_activity_has_not_ended_unless_all_are_asked_for()
        {
            // t1's activity end lies in the past and t2's in the future, so the default employee
            // list keeps only t2.
            site.AddUser("t1", 0, "0404044444", "Dan", "Fog", "staff", "A", ", Aktiviteter_SlutDato", ", '01-01-2000'");
            site.AddUser("t2", 0, "0505055555", "Eva", "Gam", "staff", "A", ", Aktiviteter_SlutDato", ", '01-01-2999'");

            Assert.Equal(new[] { "t2" }, new Boss().EmployeePersonalInfo("boss", "pw3", new Boss.EmployeeRequest { AllDepartments = true }).Employees.Select(x => x.UserName));
            site.Call();
            // UserRecordType.All also keeps users whose activity has ended, and both users share
            // activity A, so there is exactly one activity with both as participants.
            var all = new Boss().UsersOnActivities("boss", "pw3", new Boss.ActivityRequest { AllDepartments = true, AllActivities = true }, Boss.UserRecordType.All);
            Assert.Equal(new[] { "t1", "t2" }, all.Activities.Single().Participants.Select(x => x.UserName));
        }

        [Fact]
        public void EdCom_lists_each_department_with_the_students_and_employees_of_its_templates_and_refuses_another_modules_user()
        {
            // Only settings row 1 (D1) has templates linked, so D2 is listed with no students.
            site.Db.Execute("INSERT INTO edComSettings (Description, DepartmentCode) VALUES ('North', 'D1'), ('South', 'D2');"
                + "INSERT INTO ConfigurationTable (Number, Template, edComSettings_ID) VALUES (1, 'pupils', 1), (2, 'staff', 1);");
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a");
            site.AddUser("t1", 0, "0404044444", "Dan", "Fog", "staff");

            var result = new edCom().RetrieveSchoolInformation("edcom", "pw7", new edCom.Options { AllDepartments = true });

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "D1", "D2" }, result.Departments.Select(x => x.DepartmentCode));
            Assert.Equal(("s1", "t1"), (result.Departments[0].Students.Single().UserName, result.Departments[0].Employees.Single().UserName));
            Assert.Empty(result.Departments[1].Students);

            site.Call();
            // The boss log-in is valid for module 3 but not for edCom's module 7, so it is
            // refused.
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, new edCom().RetrieveSchoolInformation("boss", "pw3", new edCom.Options { AllDepartments = true }).ErrCode);
        }

        [Fact]
        public void Intranote_lists_the_students_of_the_DocuNote_departments_with_their_institution_and_refuses_a_wrong_user()
        {
            // The institution number reaches a student through the UNIC settings of its template;
            // the guests template has DocuNote settings but no UNIC settings, and the expected
            // list leaves g1 out.
            site.Db.Execute("INSERT INTO DocuNoteSettings (Description, DepartmentCode) VALUES ('North', 'D1');"
                + "INSERT INTO UNICAccountSettings (InstitutionNumber) VALUES ('751001');"
                + "INSERT INTO ConfigurationTable (Number, Template, DocuNoteSettings_ID, UNICAccountSettings_ID) VALUES (1, 'pupils', 1, 1), (2, 'guests', 1, NULL);");
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a");
            site.AddUser("s2", 1, "0202022222", "Bo", "Dahl", "pupils", "1b");
            site.AddUser("g1", 1, "0303033333", "Cia", "Eg", "guests", "1a");

            var result = new Intranote().RetrieveStudents("intranote", "pw8", new Intranote.DocuNote_Options { Departments = { "D1" } });

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "s1", "s2" }, result.Students.Select(x => x.UserName));
            Assert.Equal(("D1", "751001"), (result.Students[0].DepartmentCode, result.Students[0].InstitutionNumber));

            site.Call();
            // A user name with no WebLogins row is refused even though the password matches the
            // Intranote user's.
            var refused = new Intranote().EmployeePersonalInfo("nobody", "pw8", new Intranote.EmployeeRequest { AllUsers = true, AllDepartments = true });
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            Assert.Empty(refused.Employees);
        }
    }

    // The web service test bench of a global administrator: the chosen service's XML as the response.
    [Collection("Global_asax")]
    public class WebserviceTesterTests : System.IDisposable
    {
        /// <summary>
        /// The edCom licence is switched on in the web settings that AccountPages uses for the
        /// page.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { edComLicense = true });

        public void Dispose() => pages.Dispose();

        [Fact]
        public void The_edCom_test_answers_the_XML_of_the_department_chosen()
        {
            // The pupils template points at edCom settings row 2, so s1 belongs to D2, not D1.
            pages.Db.Execute("INSERT INTO edComSettings (Description, DepartmentCode) VALUES ('North', 'D1'), ('South', 'D2');"
                + "INSERT INTO ConfigurationTable (Number, Template, edComSettings_ID) VALUES (1, 'pupils', 2);"
                + "INSERT INTO Students (Studienr, UserTypes_ID, Template, Fornavne) VALUES ('s1', 1, 'pupils', 'Anna');");
            // the serializer reads its diagnostics settings once, from the configuration of a hosted site: read here outside a request
            System.Web.HttpContext.Current = null;
            new System.Xml.Serialization.XmlSerializer(typeof(edCom.SchoolInformation));
            var page = pages.Open(() => new WebserviceTester(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/WebServiceTester.aspx");
            var output = new MemoryStream();
            // Every write of the page output goes through Capture into output, so the bytes can
            // still be read after the response has ended.
            page.Response.Filter = new Capture(output);
            // As the list's only item, D2 is the selected value when the handler reads the
            // department.
            AccountPages.Field<DropDownList>(page, "ddlEdComDepartments").Items.Add(new ListItem("South", "D2"));

            AccountPages.Run(page, "btnEdComOK_Click");

            string xml = Encoding.UTF8.GetString(output.ToArray());
            Assert.Equal("text/plain; charset=UTF-8", page.Response.ContentType);  // shown, not downloaded
            Assert.Contains("<DepartmentCode>D2</DepartmentCode>", xml);
            Assert.DoesNotContain("<DepartmentCode>D1</DepartmentCode>", xml);
            Assert.Contains("<UserName>s1</UserName>", xml);
        }

        /// <summary>
        /// Only Write is overridden, and it forwards to target, so the MemoryStream base never
        /// holds the data itself.
        /// </summary>
        private sealed class Capture : MemoryStream
        {
            private readonly Stream target;
            public Capture(Stream target) { this.target = target; }
            public override void Write(byte[] buffer, int offset, int count) => target.Write(buffer, offset, count);
        }
    }
}
