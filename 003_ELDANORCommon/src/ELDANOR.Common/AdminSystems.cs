/*
 * Lists the admin and school systems the code can be connected to, one enum member each, and tags
 * each member through attributes: a Description holding its display text, and for most members an
 * AllowedELDANORPrograms list of programs and an AllowedUserTypes list of user types. The members
 * carry no explicit values, so they are numbered from 0 in declaration order, and inserting or
 * reordering a member changes the number of every member after it. Several members leave out one
 * or both lists, so an attribute lookup on them can find nothing.
 */
using System.ComponentModel;

namespace ELDANOR.Common
{
	/// <summary>
	/// Enumerator afspejling den tilsluttet admin system / skole system.
	/// </summary>
	public enum AdminSystems
	{
		/// <summary>
		/// Value 0, so it is also what default(AdminSystems) and an unassigned field of this type
		/// hold; it carries only a Description.
		/// </summary>
		[Description("None")]
		None,
		/// <summary>
		/// SIS and Easy are the only members whose program list includes GetExams.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable, ELDANORPrograms.GetGrades, ELDANORPrograms.GetExams)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("SIS")]
		SIS,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable, ELDANORPrograms.GetGrades)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Ludus")]
		Ludus,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable, ELDANORPrograms.GetGrades)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Lectio")]
		Lectio,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("TabulexTea")]
		TabulexTea,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Maze")]
		Maze,
		/// <summary>
		/// The Description text can differ from the member name, as here where the underscore
		/// becomes a space, so the display text cannot be parsed back to the member by name.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Active Directory")]
		Active_Directory,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Cases21")]
		Cases21,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("First Class HumanEdge")]
		FirstClassHumanEdge,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("KMDElev")]
		KMDElev,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Microsoft Navision")]
		MicrosoftNavision,
		/// <summary>
		/// NemBoern, ELDANORProfessional, KMD_Delta and ELDANOREnterprise allow employees only;
		/// here the Description also spells the name differently from the member.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Employee)]
		[Description("NemBørn")]
		NemBoern,
		/// <summary>
		/// Stads, CampusNexus and esas allow students only.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student)]
		[Description("Stads")]
		Stads,
		/// <summary>
		/// EduMate has a program list but no AllowedUserTypes attribute, unlike Synergetic and the
		/// other members that fetch both students and timetables.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[Description("EduMate")]
		EduMate,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Synergetic")]
		Synergetic,
		/// <summary>
		/// Scyllabus, TimeEdit, WebUntis, Tabulex and Untis allow only GetTimeTable and carry no
		/// user-type list.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetTimeTable)]
		[Description("Scyllabus")]
		Scyllabus,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("SEQTA")]
		SEQTA,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("UDDATA")]
		UDDATA,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student)]
		[Description("CampusNexus")]
		CampusNexus,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetTimeTable)]
		[Description("TimeEdit")]
		TimeEdit,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetTimeTable)]
		[Description("WebUntis")]
		WebUntis,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetGrades)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student)]
		[Description("esas")]
		esas,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("ITReg")]
		ITReg,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Employee)]
		[Description("ELDANOR Professional")]
		ELDANORProfessional,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("UNILogin")]
		UNILogin,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetTimeTable)]
		[Description("Tabulex")]
		Tabulex,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("TimaGlasid")]
		TimaGlasid,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("SYSIS")]
		SYSIS,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Employee)]
		[Description("KMD Delta")]
		KMD_Delta,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable, ELDANORPrograms.GetGrades, ELDANORPrograms.GetExams)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Easy")]
		Easy,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("KMD Studica")]
		KMDStudica,
		/// <summary>
		/// GuestUsers and MultipleUsers are the only members tied to the GuestUser and MultipleUser
		/// types, each with GetStudents as its only program.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.GuestUser)]
		[Description("Guest users")]
		GuestUsers,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.MultipleUser)]
		[Description("Multiple users")]
		MultipleUsers,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Employee)]
		[Description("ELDANOR Enterprise")]
		ELDANOREnterprise,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("ASV - Amtliche Schulverwaltung")]
		ASV,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetTimeTable)]
		[Description("Untis")]
		Untis,
		/// <summary>
		/// The only member that allows the MitIDErhverv program, and it lists no user types.
		/// </summary>
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.MitIDErhverv)]
		[Description("MitID Erhverv")]
		MitIDErhverv,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("Arcanic")]
		Arcanic,
		/// <summary>
		/// Scrive, Userinfo, SOLTENIAAdmin and Toptimizer, like None, carry only a Description,
		/// with no program or user-type lists.
		/// </summary>
		[Description("Scrive")]
		Scrive,
		[EnumAttributes.AllowedELDANORPrograms(ELDANORPrograms.GetStudents, ELDANORPrograms.GetTimeTable)]
		[EnumAttributes.AllowedUserTypes(UserTypes.Student, UserTypes.Employee)]
		[Description("FGU Fguplaner")]
		Fguplaner,
		[Description("Userinfo")]
		Userinfo,
		[Description("SOLTENIA Admin")]
		SOLTENIAAdmin,
		/// <summary>
		/// Adding new members after this last one keeps the numbers of all existing members
		/// unchanged.
		/// </summary>
		[Description("Toptimizer")]
		Toptimizer
	}
}
