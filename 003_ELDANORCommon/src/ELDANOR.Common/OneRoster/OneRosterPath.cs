/*
 * Holds OneRoster REST endpoint paths as string constants. IMSOneRoster is a base path ending in a
 * version segment, and every other constant is a relative path starting with a slash. Joining them
 * gives full paths such as /ims/oneroster/v1p1/classes/{id}. Segments in braces are placeholders
 * to be replaced with real ids before a request is sent.
 */
namespace ELDANOR.Common.OneRoster
{
    /// <summary>
    /// A struct with only const members holds no instance data, and the constants are read as
    /// OneRosterPath.getClass without creating an instance.
    /// </summary>
    public struct OneRosterPath
    {
        /// <summary>
        /// There is no trailing slash, since every relative path below begins with one. Joining it
        /// with '/classes' yields '/ims/oneroster/v1p1/classes' without a double slash.
        /// </summary>
        public const string IMSOneRoster = "/ims/oneroster/v1p1";
        public const string getAllAcademicSessions = "/academicSessions";
        public const string getAcademicSession = "/academicSessions/{id}";
        public const string getAllClasses = "/classes";
        public const string getClass = "/classes/{id}";
        public const string getAllCourses = "/courses";
        public const string getCourse = "/courses/{id}";
        public const string getAllGradingPeriods = "/gradingPeriods";
        public const string getGradingPeriod = "/gradingPeriods/{id}";
        public const string getAllDemographics = "/demographics";
        public const string getDemographics = "/demographics/{id}";
        public const string getAllEnrollments = "/enrollments";
        public const string getEnrollment = "/enrollments/{id}";
        public const string getAllOrgs = "/orgs";
        public const string getOrg = "/orgs/{id}";
        public const string getAllSchools = "/schools";
        public const string getSchool = "/schools/{id}";
        public const string getAllStudents = "/students";
        public const string getStudent = "/students/{id}";
        public const string getAllTeachers = "/teachers";
        public const string getTeacher = "/teachers/{id}";
        public const string getAllTerms = "/terms";
        public const string getTerm = "/terms/{id}";
        public const string getAllUsers = "/users";
        public const string getUser = "/users/{id}";
        /// <summary>
        /// Uses {id} where the other school paths use {school_id}, so placeholder replacement must
        /// handle both names.
        /// </summary>
        public const string getCoursesForSchool = "/schools/{id}/courses";
        /// <summary>
        /// Has two placeholders: for school 'S1' and class 'C9' this becomes
        /// /schools/S1/classes/C9/enrollments.
        /// </summary>
        public const string getEnrollmentsForClassInSchool = "/schools/{school_id}/classes/{class_id}/enrollments";
        public const string getStudentsForClassInSchool = "/schools/{school_id}/classes/{class_id}/students";
        public const string getTeachersForClassInSchool = "/schools/{school_id}/classes/{class_id}/teachers";
        public const string getEnrollmentsForSchool = "/schools/{school_id}/enrollments";
        public const string getStudentsForSchool = "/schools/{school_id}/students";
        public const string getTeachersForSchool = "/schools/{school_id}/teachers";
        public const string getTermsForSchool = "/schools/{school_id}/terms";
        public const string getClassesForTerm = "/terms/{term_id}/classes";
        public const string getGradingPeriodsForTerm = "/terms/{term_id}/gradingPeriods";
        public const string getClassesForCourse = "/courses/{course_id}/classes";
        public const string getClassesForStudent = "/students/{student_id}/classes";
        public const string getClassesForTeacher = "/teachers/{teacher_id}/classes";
        public const string getClassesForSchool = "/schools/{school_id}/classes";
        public const string getClassesForUser = "/users/{user_id}/classes";
        /// <summary>
        /// Unlike getStudentsForClassInSchool, this path needs only the class id.
        /// </summary>
        public const string getStudentsForClass = "/classes/{class_id}/students";
        public const string getTeachersForClass = "/classes/{class_id}/teachers";
        public const string getAllResources = "/resources";
        public const string getResource = "/resources/{id}";
        public const string getResourcesForCourse = "/courses/{course_id}/resources";
        public const string getResourcesForClass = "/classes/{class_id}/resources";
        public const string getAllCategories = "/categories";
        public const string getCategory = "/categories/{id}";
        /// <summary>
        /// deleteCategory and putCategory hold the same string as getCategory. The constant alone
        /// doesn't say which HTTP method to use, so the request that uses it must set the method.
        /// The same holds for lineItems and results.
        /// </summary>
        public const string deleteCategory = "/categories/{id}";
        public const string putCategory = "/categories/{id}";
        public const string getAllLineItems = "/lineItems";
        public const string getLineItem = "/lineItems/{id}";
        public const string deleteLineItem = "/lineItems/{id}";
        public const string putLineItem = "/lineItems/{id}";
        public const string getAllResults = "/results";
        public const string getResult = "/results/{id}";
        public const string deleteResult = "/results/{id}";
        public const string putResult = "/results/{id}";
        public const string getResultsForClass = "/classes/{class_id}/results";
        public const string getLineItemsForClass = "/classes/{class_id}/lineItems";
        /// <summary>
        /// li_id is the placeholder for the line item id, next to class_id.
        /// </summary>
        public const string getResultsForLineItemForClass = "/classes/{class_id}/lineItems/{li_id}/results";
        /// <summary>
        /// Has two placeholders, class_id and student_id, in that order in the path.
        /// </summary>
        public const string getResultsForStudentForClass = "/classes/{class_id}/students/{student_id}/results";
    }
}
