/*
 * Supplies SQL text: public static dictionaries of column names, where a non-empty value is the
 * select expression for that column, and methods that return T-SQL expressions composing activity
 * and course labels from student columns. The static constructor merges two of the dictionaries
 * into the user lists once, when the class is first used. The CASE builders pick a composition per
 * row from a numeric setting column, while the SetNeedToBeUpdated methods emit one chosen
 * composition against a named table.
 */
using System.Collections.Generic;

namespace ELDANOR.Common.LMS
{
	public static class LMSStrings
	{
		/// <summary>
		/// Holds 14 activity and course columns. The two date columns map to expressions that
		/// convert them with SQL Server style 105 (dd-mm-yyyy) and rename them, so
		/// Aktiviteter_StartDato comes out as Activity_StartDate.
		/// </summary>
		public static Dictionary<string, string> LMSIncludeStudentFieldsSites { get; set; } = new Dictionary<string, string>
		{
			{ "Aktivitet", "" },
			{ "ActivityDisplayName", "" },
			{ "Kort_Betegnelse", "" },
			{ "ActivityDescription", "" },
			{ "Aktivitet_LMS", "" },
			{ "Activity_LMS_AllowRoll", "" },
			{ "Aktiviteter_StartDato", "Convert(Date, Aktiviteter_StartDato, 105) As Activity_StartDate" },
			{ "Aktiviteter_SlutDato", "Convert(Date, Aktiviteter_SlutDato, 105) As Activity_EndDate" },
			{ "Skolefag", "" },
			{ "Skolefag_Betegnelse", "" },
			{ "Skolefag_Kort_Betegnelse", "" },
			{ "CourseLevel", "" },
			{ "SkoleFag_LMS", "" },
			{ "Course_LMS_AllowRoll", "" }
		};

		/// <summary>
		/// Lists the same columns as LMSIncludeStudentFieldsSites, keyed by their names after that
		/// dictionary's aliases (Activity_StartDate, Activity_EndDate) and without Aktivitet. Its
		/// entries are added to LMSIncludeStudentFieldsUsersSitesIndex1, which already holds
		/// Aktivitet, so adding Aktivitet here would make the static constructor throw on the
		/// duplicate key.
		/// </summary>
		public static Dictionary<string, string> LMSIncludeStudentFieldsSitesIndex { get; set; } = new Dictionary<string, string>
		{
			{ "ActivityDisplayName", "" },
			{ "Kort_Betegnelse", "" },
			{ "ActivityDescription", "" },
			{ "Aktivitet_LMS", "" },
			{ "Activity_LMS_AllowRoll", "" },
			{ "Activity_StartDate", "" },
			{ "Activity_EndDate", "" },
			{ "Skolefag", "" },
			{ "Skolefag_Betegnelse", "" },
			{ "Skolefag_Kort_Betegnelse", "" },
			{ "CourseLevel", "" },
			{ "SkoleFag_LMS", "" },
			{ "Course_LMS_AllowRoll", "" }
		};

		/// <summary>
		/// Renames StudieNr to UserName and converts the two dates with style 105 to StartDate and
		/// EndDate. After the static constructor it also holds every LMSIncludeStudentFieldsSites
		/// entry, 19 in all.
		/// </summary>
		public static Dictionary<string, string> LMSIncludeStudentFieldsUsersSites { get; set; } = new Dictionary<string, string>
		{
			{ "StudieNr", "StudieNr As UserName" },
			{ "StartDato", "Convert(Date, StartDato, 105) As StartDate" },
			{ "SlutDato", "Convert(Date, SlutDato, 105) As EndDate" },
			{ "UserTypes_ID", "" },
			{ "TemplateNumber", "" }
		};

		/// <summary>
		/// Starts with only Aktivitet and, after the static constructor, also holds the 13
		/// LMSIncludeStudentFieldsSitesIndex entries, 14 in all.
		/// </summary>
		public static Dictionary<string, string> LMSIncludeStudentFieldsUsersSitesIndex1 { get; set; } = new Dictionary<string, string>
		{
			{ "Aktivitet", "" }
		};

		/// <summary>
		/// The static constructor does not touch this dictionary. Its keys are the names
		/// LMSIncludeStudentFieldsUsersSites produces through its aliases (UserName, StartDate,
		/// EndDate), plus TemplateNumber and Aktivitet.
		/// </summary>
		public static Dictionary<string, string> LMSIncludeStudentFieldsUsersSitesIndex2 { get; set; } = new Dictionary<string, string>
		{
			{ "UserName", "" },
			{ "TemplateNumber", "" },
			{ "Aktivitet", "" },
			{ "StartDate", "" },
			{ "EndDate", "" }
		};

		/// <summary>
		/// Runs once, after all the property initialisers above, so the source dictionaries are
		/// already filled. Dictionary.Add throws on a key that is already present, and an exception
		/// here surfaces as a TypeInitializationException that makes the class unusable. Assigning
		/// new dictionaries through the public setters later does not repeat this merge.
		/// </summary>
		static LMSStrings()
		{
			foreach (var item in LMSIncludeStudentFieldsSites) LMSIncludeStudentFieldsUsersSites.Add(item.Key, item.Value);
			foreach (var item in LMSIncludeStudentFieldsSitesIndex) LMSIncludeStudentFieldsUsersSitesIndex1.Add(item.Key, item.Value);
		}

		/// <summary>
		/// Returns a CASE that labels each activity from Students columns by the code in the column
		/// named by the prefix plus Activity1. The prefix is joined without a separator, so "ts."
		/// yields ts.Activity1. Codes 0 to 10 follow the order of ActivitySetNeedToBeUpdated's
		/// cases, except that codes 1 and 2 wrap IsNull here. Any other code matches no branch and
		/// gives NULL. With ActivityDescription 'Math' and ActivityDisplayName '1a', code 3 gives
		/// 'Math (1a)'.
		/// </summary>
		public static string ActivityAddToTable1(string TableSettingsColumnNameAddon) =>
			@"
(Case 
when " + TableSettingsColumnNameAddon + @"Activity1 = 0 then Students.Aktivitet
when " + TableSettingsColumnNameAddon + @"Activity1 = 1 then IsNull(Students.Kort_Betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Activity1 = 2 then IsNull(Students.ActivityDescription, '')
when " + TableSettingsColumnNameAddon + @"Activity1 = 3 then IsNull(Students.ActivityDescription, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')' 
When " + TableSettingsColumnNameAddon + @"Activity1 = 4 Then IsNull(Students.ActivityDisplayName, '') + ' ' + IsNull(Students.ActivityDescription, '') + ' (' + IsNull(Students.Kort_Betegnelse, '') + ')' 
when " + TableSettingsColumnNameAddon + @"Activity1 = 5 then IsNull(Students.ActivityDescription, '') + ' (' + IsNull(Students.Kort_Betegnelse, '') + ')'
when " + TableSettingsColumnNameAddon + @"Activity1 = 6 then Students.ActivityDisplayName
When " + TableSettingsColumnNameAddon + @"Activity1 = 7 Then IsNull(Students.Aktivitet, '') + ' ' + IsNull(Students.ActivityDescription, '') + ' (' + IsNull(Students.Kort_Betegnelse, '') + ')' 
When " + TableSettingsColumnNameAddon + @"Activity1 = 8 Then IsNull(Students.Aktivitet, '') + ' ' + IsNull(Students.Kort_Betegnelse, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')' 
When " + TableSettingsColumnNameAddon + @"Activity1 = 9 Then IsNull(Students.Aktivitet, '') + ' ' + IsNull(Students.ActivityDescription, '')
when " + TableSettingsColumnNameAddon + @"Activity1 = 10 then IsNull(Students.Kort_Betegnelse, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')' 
End)
";

		/// <summary>
		/// Reuses the Activity1 text and swaps every Activity1 for Activity2, including any
		/// occurrence inside the prefix itself.
		/// </summary>
		public static string ActivityAddToTable2(string TableSettingsColumnNameAddon) => ActivityAddToTable1(TableSettingsColumnNameAddon).Replace("Activity1", "Activity2");

		/// <summary>
		/// Works like ActivityAddToTable1 for courses: codes 0 to 14 on the prefix plus Course1
		/// follow the order of CourseSetNeedToBeUpdated's cases, and codes 1 and 2 again wrap
		/// IsNull. Code 0 joins Aktivitet and SkoleFag without IsNull, so under SQL Server's
		/// default null concatenation a NULL in either gives a NULL label; '1a' and 'MA' give
		/// '1a_MA'.
		/// </summary>
		public static string CourseAddToTable1(string TableSettingsColumnNameAddon) =>
			@"
(Case 
when " + TableSettingsColumnNameAddon + @"Course1 = 0 then Students.Aktivitet + '_' + Students.SkoleFag
when " + TableSettingsColumnNameAddon + @"Course1 = 1 then IsNull(Students.SkoleFag_Kort_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 2 then IsNull(Students.SkoleFag_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 3 then IsNull(Students.SkoleFag_betegnelse, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')'
When " + TableSettingsColumnNameAddon + @"Course1 = 4 Then IsNull(Students.SkoleFag, '') + ' ' + IsNull(Students.SkoleFag_betegnelse, '') + ' (' + IsNull(Students.SkoleFag_Kort_betegnelse, '') + ')'
when " + TableSettingsColumnNameAddon + @"Course1 = 5 then IsNull(Students.SkoleFag_betegnelse, '') + ' (' + IsNull(Students.SkoleFag_Kort_betegnelse, '') + ')'
When " + TableSettingsColumnNameAddon + @"Course1 = 6 Then IsNull(Students.ActivityDisplayName, '') + ' - ' + IsNull(Students.SkoleFag_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 7 then IsNull(Students.ActivityDisplayName, '') + ' - ' + IsNull(Students.SkoleFag_Kort_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 8 then IsNull(Students.Kort_Betegnelse, '') + ' ' + IsNull(Students.SkoleFag_Kort_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 9 then IsNull(Students.ActivityDescription, '') + ' ' + IsNull(Students.SkoleFag_Kort_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 10 then IsNull(Students.SkoleFag_Kort_betegnelse, '') + ' (' + IsNull(Students.ActivityDescription, '') + ')'
When " + TableSettingsColumnNameAddon + @"Course1 = 11 Then IsNull(Students.SkoleFag, '') + ' ' + IsNull(Students.SkoleFag_betegnelse, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')'
When " + TableSettingsColumnNameAddon + @"Course1 = 12 Then IsNull(Students.ActivityDescription, '') + ' ' + IsNull(Students.SkoleFag_betegnelse, '')
when " + TableSettingsColumnNameAddon + @"Course1 = 13 then IsNull(Students.SkoleFag_Kort_betegnelse, '') + ' (' + IsNull(Students.ActivityDisplayName, '') + ')'
when " + TableSettingsColumnNameAddon + @"Course1 = 14 then IsNull(Students.ActivityDisplayName, '') + ' (' + IsNull(Students.SkoleFag, '') + ')'
End)
";

		/// <summary>
		/// Uses the same Replace approach as ActivityAddToTable2, turning every Course1 into
		/// Course2.
		/// </summary>
		public static string CourseAddToTable2(string TableSettingsColumnNameAddon) => CourseAddToTable1(TableSettingsColumnNameAddon).Replace("Course1", "Course2");

		/// <summary>
		/// Returns one parenthesised label expression for the chosen value, with columns qualified
		/// by TableName instead of the fixed Students. For Description_DisplayName and "S" it
		/// returns (IsNull(S.ActivityDescription, '') + ' (' + IsNull(S.ActivityDisplayName, '') +
		/// ')').
		/// </summary>
		public static string ActivitySetNeedToBeUpdated(ActivityCombinations ActivityCombination, string TableName)
		{
			switch (ActivityCombination)
			{
				// ActivityID, ShortDescription, Description and DisplayName return the bare
				// column, so a NULL there stays NULL; the combined forms turn NULL parts into
				// empty strings.
				case ActivityCombinations.ActivityID: return "(" + TableName + ".Aktivitet)";
				case ActivityCombinations.ShortDescription: return "(" + TableName + ".Kort_Betegnelse)";
				case ActivityCombinations.Description: return "(" + TableName + ".ActivityDescription)";
				case ActivityCombinations.Description_DisplayName: return "(IsNull(" + TableName + ".ActivityDescription, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				case ActivityCombinations.DisplayName_Description_ShortDescription: return "(IsNull(" + TableName + ".ActivityDisplayName, '') + ' ' + IsNull(" + TableName + ".ActivityDescription, '') + ' (' + IsNull(" + TableName + ".Kort_Betegnelse, '') + ')')";
				case ActivityCombinations.Description_ShortDescription: return "(IsNull(" + TableName + ".ActivityDescription, '') + ' (' + IsNull(" + TableName + ".Kort_Betegnelse, '') + ')')";
				case ActivityCombinations.DisplayName: return "(" + TableName + ".ActivityDisplayName)";
				case ActivityCombinations.ActivityID_Description_ShortDescription: return "(IsNull(" + TableName + ".Aktivitet, '') + ' ' + IsNull(" + TableName + ".ActivityDescription, '') + ' (' + IsNull(" + TableName + ".Kort_Betegnelse, '') + ')')";
				case ActivityCombinations.ActivityID_ShortDescription_DisplayName: return "(IsNull(" + TableName + ".Aktivitet, '') + ' ' + IsNull(" + TableName + ".Kort_Betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				case ActivityCombinations.ActivityID_Description: return "(IsNull(" + TableName + ".Aktivitet, '') + ' ' + IsNull(" + TableName + ".ActivityDescription, ''))";
				case ActivityCombinations.ShortDescription_Displayname: return "(IsNull(" + TableName + ".Kort_Betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				// Any value without a case, including an undefined integer cast to the enum,
				// throws here instead of returning an expression.
				default: throw new System.NotSupportedException($"Value not supported. Value = {ActivityCombination}");
			}
		}

		/// <summary>
		/// Works like ActivitySetNeedToBeUpdated for courses, with the same TableName qualification
		/// and the same exception for values without a case.
		/// </summary>
		public static string CourseSetNeedToBeUpdated(CourseCombinations CourseCombination, string TableName)
		{
			switch (CourseCombination)
			{
				// The first three cases return columns without IsNull. This one joins Aktivitet
				// and Skolefag with an underscore, as code 0 of CourseAddToTable1 does.
				case CourseCombinations.ActivityID_CourseID: return "(" + TableName + ".Aktivitet + '_' + " + TableName + ".Skolefag)";
				case CourseCombinations.CourseShortDescription: return "(" + TableName + ".Skolefag_Kort_Betegnelse)";
				case CourseCombinations.CourseDescription: return "(" + TableName + ".Skolefag_Betegnelse)";
				case CourseCombinations.CourseDescription_ActivityDisplayName: return "(IsNull(" + TableName + ".SkoleFag_betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				case CourseCombinations.CourseID_Description_ShortDescription: return "(IsNull(" + TableName + ".SkoleFag, '') + ' ' + IsNull(" + TableName + ".SkoleFag_betegnelse, '') + ' (' + IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, '') + ')')";
				case CourseCombinations.CourseDescription_CourseShortDescription: return "(IsNull(" + TableName + ".SkoleFag_betegnelse, '') + ' (' + IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, '') + ')')";
				case CourseCombinations.Activity_CourseDescription: return "(IsNull(" + TableName + ".ActivityDisplayName, '') + ' - ' + IsNull(" + TableName + ".SkoleFag_betegnelse, ''))";
				case CourseCombinations.Activity_CourseShortDescription: return "(IsNull(" + TableName + ".ActivityDisplayName, '') + ' - ' + IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, ''))";
				case CourseCombinations.ActivityShortDescription_CourseShortDescription: return "(IsNull(" + TableName + ".Kort_Betegnelse, '') + ' ' + IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, ''))";
				case CourseCombinations.ActivityDescription_CourseShortDescription: return "(IsNull(" + TableName + ".ActivityDescription, '') + ' ' + IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, ''))";
				case CourseCombinations.CourseShortDescription_ActivityDescription: return "(IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDescription, '') + ')')";
				case CourseCombinations.CourseID_Description_ActivityDisplayName: return "(IsNull(" + TableName + ".SkoleFag, '') + ' ' + IsNull(" + TableName + ".SkoleFag_betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				case CourseCombinations.ActivityDescription_CourseDescription: return "(IsNull(" + TableName + ".ActivityDescription, '') + ' ' + IsNull(" + TableName + ".SkoleFag_betegnelse, ''))";
				case CourseCombinations.CourseShortDescription_Activity: return "(IsNull(" + TableName + ".SkoleFag_Kort_betegnelse, '') + ' (' + IsNull(" + TableName + ".ActivityDisplayName, '') + ')')";
				case CourseCombinations.ActivityDisplayName_CourseID: return "(IsNull(" + TableName + ".ActivityDisplayName, '') + ' (' + IsNull(" + TableName + ".SkoleFag, '') + ')')";
				default: throw new System.NotSupportedException($"Value not supported. Value = {CourseCombination}");
			}
		}
	}
}
