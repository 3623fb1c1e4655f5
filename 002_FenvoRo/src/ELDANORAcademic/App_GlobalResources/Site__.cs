/*
 * Exposes text resources as read-only static string properties on the partial Site class, one
 * property per resource key. Each getter passes a literal key and the class's resourceCulture
 * member to ResourceManager.GetString and returns that result unchanged. The getters cache nothing
 * and store nothing. Every read therefore performs a fresh lookup and uses whatever culture
 * resourceCulture holds at that moment. The properties are independent of one another, so they can
 * be read in any order.
 */
namespace FenvoRo.App_GlobalResources {
    public partial class Site {
        
        /// <summary>
        /// The literal passed to GetString is the lookup key, not the property name. The two are
        /// identical here, so renaming the property alone leaves the lookup unchanged, while
        /// editing the literal changes which entry is read.
        /// </summary>
        public static string participants {
            get {
                return ResourceManager.GetString("participants", resourceCulture);
            }
        }
        
        /// <summary>
        /// resourceCulture is read on each call rather than captured once. Two reads of this
        /// property can return different text if that member changes between them.
        /// </summary>
        public static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are matched as whole strings. password, password_change_at_next_login and
        /// password_changed_successfully are three independent entries, and a shared prefix gives
        /// no fallback from one to another.
        /// </summary>
        public static string password_change_at_next_login {
            get {
                return ResourceManager.GetString("password_change_at_next_login", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter applies no trimming, casing or formatting. Any change to the shown text has
        /// to be made in the resource entry or by the caller on the returned string.
        /// </summary>
        public static string password_changed_successfully {
            get {
                return ResourceManager.GetString("password_changed_successfully", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only a getter is declared, so the property is read-only. Changing what pending_picture
        /// yields means editing the resource entry, not assigning to this member.
        /// </summary>
        public static string pending_picture {
            get {
                return ResourceManager.GetString("pending_picture", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is the full property name, percentage_of_current_education. No part of it is
        /// built at run time.
        /// </summary>
        public static string percentage_of_current_education {
            get {
                return ResourceManager.GetString("percentage_of_current_education", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup takes no arguments beyond the key and culture. Any user or team name a caller
        /// wants in the text must be combined with the returned string afterwards.
        /// </summary>
        public static string perform_a_search_for_user_or_team {
            get {
                return ResourceManager.GetString("perform_a_search_for_user_or_team", resourceCulture);
            }
        }
        
        /// <summary>
        /// period, period_for_sick_child_must_not_be_longer_than and period_for_stay each name
        /// their own key. The longer keys are not composed from the shorter one at run time.
        /// </summary>
        public static string period {
            get {
                return ResourceManager.GetString("period", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter inserts no value into the text. If the stored entry holds a placeholder, the
        /// caller must fill it, for example with string.Format, after reading this property.
        /// </summary>
        public static string period_for_sick_child_must_not_be_longer_than {
            get {
                return ResourceManager.GetString("period_for_sick_child_must_not_be_longer_than", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like its neighbours, this is a direct pass-through. Reading it twice with the same
        /// resourceCulture issues two separate GetString calls.
        /// </summary>
        public static string period_for_stay {
            get {
                return ResourceManager.GetString("period_for_stay", resourceCulture);
            }
        }
        
        /// <summary>
        /// The property is static, so it is read through the class name and needs no Site instance.
        /// </summary>
        public static string permanent {
            get {
                return ResourceManager.GetString("permanent", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each property body contains exactly one expression, the GetString call. Nothing can
        /// throw here except what that call or the ResourceManager member itself throws.
        /// </summary>
        public static string personal_information {
            get {
                return ResourceManager.GetString("personal_information", resourceCulture);
            }
        }
        
        /// <summary>
        /// persons is a key of its own. The getter does no pluralisation from any singular form.
        /// </summary>
        public static string persons {
            get {
                return ResourceManager.GetString("persons", resourceCulture);
            }
        }
        
        /// <summary>
        /// phone and phone_number are separate keys. Reading one never returns the other's text,
        /// even if both entries hold the same wording.
        /// </summary>
        public static string phone {
            get {
                return ResourceManager.GetString("phone", resourceCulture);
            }
        }
        
        public static string phone_number {
            get {
                return ResourceManager.GetString("phone_number", resourceCulture);
            }
        }
        
        /// <summary>
        /// picture, picture_approval and pictures_awaiting_approval are looked up independently.
        /// Changing one entry leaves the other two unaffected.
        /// </summary>
        public static string picture {
            get {
                return ResourceManager.GetString("picture", resourceCulture);
            }
        }
        
        public static string picture_approval {
            get {
                return ResourceManager.GetString("picture_approval", resourceCulture);
            }
        }
        
        /// <summary>
        /// The plural wording lives in the key itself. The getter does not vary the text by any
        /// count.
        /// </summary>
        public static string pictures_awaiting_approval {
            get {
                return ResourceManager.GetString("pictures_awaiting_approval", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is passed as a constant literal, so it is fixed when the code is built. A
        /// different key requires a code change here.
        /// </summary>
        public static string plan_future_block {
            get {
                return ResourceManager.GetString("plan_future_block", resourceCulture);
            }
        }
        
        /// <summary>
        /// please_enter_your_ssn is read like every other entry. The getter performs no validation
        /// and takes no input.
        /// </summary>
        public static string please_enter_your_ssn {
            get {
                return ResourceManager.GetString("please_enter_your_ssn", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is written as two literals joined with +, and concatenating constant strings is
        /// done at compile time. For example, "..._take_action_reg" + "arding_the_issue_asap" gives
        /// one key ending "take_action_regarding_the_issue_asap", exactly matching the property
        /// name.
        /// </summary>
        public static string please_inform_our_developers_about_the_below_error_message_and_we_will_take_action_regarding_the_issue_asap {
            get {
                return ResourceManager.GetString("please_inform_our_developers_about_the_below_error_message_and_we_will_take_action_reg" +
                        "arding_the_issue_asap", resourceCulture);
            }
        }
        
        /// <summary>
        /// The split point falls inside a word: "..._regarding_the_issu" + "e_asap". It carries no
        /// meaning, but any space or character added at either side of the + would become part of
        /// the key and break the match.
        /// </summary>
        public static string please_inform_our_developers_about_this_bug_and_we_will_take_action_regarding_the_issue_asap {
            get {
                return ResourceManager.GetString("please_inform_our_developers_about_this_bug_and_we_will_take_action_regarding_the_issu" +
                        "e_asap", resourceCulture);
            }
        }
        
        /// <summary>
        /// The exams and grades variants below differ by one word in their keys. They are two
        /// entries, and the getters share no logic beyond the identical call shape.
        /// </summary>
        public static string please_note_that_only_released_exams_will_be_shown_here {
            get {
                return ResourceManager.GetString("please_note_that_only_released_exams_will_be_shown_here", resourceCulture);
            }
        }
        
        public static string please_note_that_only_released_grades_will_be_shown_here {
            get {
                return ResourceManager.GetString("please_note_that_only_released_grades_will_be_shown_here", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is passed as written, including the joined word semesterstart, so the resource
        /// entry must use that exact spelling to be found.
        /// </summary>
        public static string please_note_that_semesterstart_is_set_centrally {
            get {
                return ResourceManager.GetString("please_note_that_semesterstart_is_set_centrally", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing underscore belongs to the first literal: "..._therefor_not_" +
        /// "be_imported". Dropping it would produce "therefor_notbe_imported", a different key from
        /// the property name.
        /// </summary>
        public static string please_note_that_the_first_line_in_the_file_contains_headerinfo_and_will_therefor_not_be_imported {
            get {
                return ResourceManager.GetString("please_note_that_the_first_line_in_the_file_contains_headerinfo_and_will_therefor_not_" +
                        "be_imported", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the longest joined key in this class. Its halves meet inside "been" ("have_b" +
        /// "een_logged_off_the_machine"), and the joined result equals the property name character
        /// for character.
        /// </summary>
        public static string please_note_that_you_will_not_be_able_to_use_the_newly_created_group_until_you_have_been_logged_off_the_machine {
            get {
                return ResourceManager.GetString("please_note_that_you_will_not_be_able_to_use_the_newly_created_group_until_you_have_b" +
                        "een_logged_off_the_machine", resourceCulture);
            }
        }
        
        /// <summary>
        /// please_select_a_group and select_group are distinct keys that look up different entries.
        /// Choosing one in a caller does not fall back to the other.
        /// </summary>
        public static string please_select_a_group {
            get {
                return ResourceManager.GetString("please_select_a_group", resourceCulture);
            }
        }
        
        /// <summary>
        /// please_wait carries no state. It returns a string on each read and does not signal
        /// progress by itself.
        /// </summary>
        public static string please_wait {
            get {
                return ResourceManager.GetString("please_wait", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key repeats the word portal at both ends, and lookup uses that full string as
        /// written.
        /// </summary>
        public static string portal_eldanor_welcome_portal {
            get {
                return ResourceManager.GetString("portal_eldanor_welcome_portal", resourceCulture);
            }
        }
        
        public static string postal_code {
            get {
                return ResourceManager.GetString("postal_code", resourceCulture);
            }
        }
        
        /// <summary>
        /// power_save is a plain text lookup. The getter does not read or change any setting.
        /// </summary>
        public static string power_save {
            get {
                return ResourceManager.GetString("power_save", resourceCulture);
            }
        }
        
        /// <summary>
        /// prefix_for_group returns text only. Any joining of this prefix with a group name is done
        /// by the caller.
        /// </summary>
        public static string prefix_for_group {
            get {
                return ResourceManager.GetString("prefix_for_group", resourceCulture);
            }
        }
        
        /// <summary>
        /// present and present_label are two keys. The _label suffix is just part of the second
        /// key's name.
        /// </summary>
        public static string present {
            get {
                return ResourceManager.GetString("present", resourceCulture);
            }
        }
        
        public static string present_label {
            get {
                return ResourceManager.GetString("present_label", resourceCulture);
            }
        }
        
        /// <summary>
        /// The long key is on one line because it fits without splitting. Joined and unjoined keys
        /// behave the same once built.
        /// </summary>
        public static string press_save_when_you_have_entered_all_the_information {
            get {
                return ResourceManager.GetString("press_save_when_you_have_entered_all_the_information", resourceCulture);
            }
        }
        
        /// <summary>
        /// preview and preview_print are looked up separately. Neither getter derives from the
        /// other.
        /// </summary>
        public static string preview {
            get {
                return ResourceManager.GetString("preview", resourceCulture);
            }
        }
        
        public static string preview_print {
            get {
                return ResourceManager.GetString("preview_print", resourceCulture);
            }
        }
        
        /// <summary>
        /// previous and previous_month are independent entries despite the shared prefix.
        /// </summary>
        public static string previous {
            get {
                return ResourceManager.GetString("previous", resourceCulture);
            }
        }
        
        public static string previous_month {
            get {
                return ResourceManager.GetString("previous_month", resourceCulture);
            }
        }
        
        /// <summary>
        /// print starts a run of print_ keys. Each member in that run makes its own GetString call
        /// with its own literal.
        /// </summary>
        public static string print {
            get {
                return ResourceManager.GetString("print", resourceCulture);
            }
        }
        
        public static string print_all_grades {
            get {
                return ResourceManager.GetString("print_all_grades", resourceCulture);
            }
        }
        
        /// <summary>
        /// print_current_view returns text only. The getter has no knowledge of any view or page
        /// state.
        /// </summary>
        public static string print_current_view {
            get {
                return ResourceManager.GetString("print_current_view", resourceCulture);
            }
        }
        
        public static string print_merge_letters_or_export_to_csv_files {
            get {
                return ResourceManager.GetString("print_merge_letters_or_export_to_csv_files", resourceCulture);
            }
        }
        
        /// <summary>
        /// print_participants and print_participants_on_this_timetable_block are distinct keys. The
        /// longer one is not built from the shorter.
        /// </summary>
        public static string print_participants {
            get {
                return ResourceManager.GetString("print_participants", resourceCulture);
            }
        }
        
        public static string print_participants_on_this_timetable_block {
            get {
                return ResourceManager.GetString("print_participants_on_this_timetable_block", resourceCulture);
            }
        }
        
        public static string print_the_selected_template {
            get {
                return ResourceManager.GetString("print_the_selected_template", resourceCulture);
            }
        }
        
        public static string print_this_course {
            get {
                return ResourceManager.GetString("print_this_course", resourceCulture);
            }
        }
        
        /// <summary>
        /// printed and printouts share a stem but are unrelated lookups.
        /// </summary>
        public static string printed {
            get {
                return ResourceManager.GetString("printed", resourceCulture);
            }
        }
        
        public static string printouts {
            get {
                return ResourceManager.GetString("printouts", resourceCulture);
            }
        }
        
        /// <summary>
        /// private_appointment, private_email and private_mobile are three separate entries read
        /// the same way.
        /// </summary>
        public static string private_appointment {
            get {
                return ResourceManager.GetString("private_appointment", resourceCulture);
            }
        }
        
        public static string private_email {
            get {
                return ResourceManager.GetString("private_email", resourceCulture);
            }
        }
        
        public static string private_mobile {
            get {
                return ResourceManager.GetString("private_mobile", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is passed as procentage_for_current_schoolperiod, exactly as the property name
        /// reads. The entry name in the resource source must use this same spelling for the lookup
        /// to match.
        /// </summary>
        public static string procentage_for_current_schoolperiod {
            get {
                return ResourceManager.GetString("procentage_for_current_schoolperiod", resourceCulture);
            }
        }
        
        /// <summary>
        /// This shares the procentage_ stem with the previous key. The two differ after the stem
        /// and are looked up independently.
        /// </summary>
        public static string procentage_for_current_semester_start {
            get {
                return ResourceManager.GetString("procentage_for_current_semester_start", resourceCulture);
            }
        }
        
        public static string publish {
            get {
                return ResourceManager.GetString("publish", resourceCulture);
            }
        }
        
        /// <summary>
        /// reason is a single-word key with no parameters, read the same way as every other member.
        /// </summary>
        public static string reason {
            get {
                return ResourceManager.GetString("reason", resourceCulture);
            }
        }
        
        /// <summary>
        /// receive_sms_with_the_new_password and select_to_receive_sms_with_the_new_password are
        /// separate keys. The getter does not prepend anything at run time.
        /// </summary>
        public static string receive_sms_with_the_new_password {
            get {
                return ResourceManager.GetString("receive_sms_with_the_new_password", resourceCulture);
            }
        }
        
        public static string receive_your_username_and_password {
            get {
                return ResourceManager.GetString("receive_your_username_and_password", resourceCulture);
            }
        }
        
        /// <summary>
        /// recipient and recipients are separate keys. The getter does no pluralisation, so a
        /// caller picks one or the other by count itself.
        /// </summary>
        public static string recipient {
            get {
                return ResourceManager.GetString("recipient", resourceCulture);
            }
        }
        
        public static string recipients {
            get {
                return ResourceManager.GetString("recipients", resourceCulture);
            }
        }
        
        /// <summary>
        /// reenter_your_new_password_this_field_is_required and repeat_new_password are different
        /// entries. Neither getter checks any field.
        /// </summary>
        public static string reenter_your_new_password_this_field_is_required {
            get {
                return ResourceManager.GetString("reenter_your_new_password_this_field_is_required", resourceCulture);
            }
        }
        
        public static string regards {
            get {
                return ResourceManager.GetString("regards", resourceCulture);
            }
        }
        
        /// <summary>
        /// register_as_sick and register_as_well form one pair of keys, and report_as_sick and
        /// report_as_well form another. All four are independent lookups.
        /// </summary>
        public static string register_as_sick {
            get {
                return ResourceManager.GetString("register_as_sick", resourceCulture);
            }
        }
        
        public static string register_as_well {
            get {
                return ResourceManager.GetString("register_as_well", resourceCulture);
            }
        }
        
        /// <summary>
        /// register_attendance_registration and register_attendanceabsence differ in how their
        /// words are joined. Each key must match its entry exactly, including the absence of an
        /// underscore.
        /// </summary>
        public static string register_attendance_registration {
            get {
                return ResourceManager.GetString("register_attendance_registration", resourceCulture);
            }
        }
        
        public static string register_attendanceabsence {
            get {
                return ResourceManager.GetString("register_attendanceabsence", resourceCulture);
            }
        }
        
        public static string register_your_email {
            get {
                return ResourceManager.GetString("register_your_email", resourceCulture);
            }
        }
        
        /// <summary>
        /// The long key here stays on one source line. Only the presence of + distinguishes a
        /// joined key, not its length.
        /// </summary>
        public static string register_your_email_address_to_receive_emails_from_the_school_administration {
            get {
                return ResourceManager.GetString("register_your_email_address_to_receive_emails_from_the_school_administration", resourceCulture);
            }
        }
        
        public static string register_your_mobile_number {
            get {
                return ResourceManager.GetString("register_your_mobile_number", resourceCulture);
            }
        }
        
        /// <summary>
        /// register_your_mobile_number_and_email is not assembled from register_your_mobile_number
        /// and register_your_email. It is a separate entry.
        /// </summary>
        public static string register_your_mobile_number_and_email {
            get {
                return ResourceManager.GetString("register_your_mobile_number_and_email", resourceCulture);
            }
        }
        
        public static string registered {
            get {
                return ResourceManager.GetString("registered", resourceCulture);
            }
        }
        
        public static string registered_attendance {
            get {
                return ResourceManager.GetString("registered_attendance", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is registered_attendance_for_activty exactly as written, and lookup matches that
        /// exact character sequence.
        /// </summary>
        public static string registered_attendance_for_activty {
            get {
                return ResourceManager.GetString("registered_attendance_for_activty", resourceCulture);
            }
        }
        
        /// <summary>
        /// registration_speed and registration_speed_for are separate entries. The _for key yields
        /// only its own text, with nothing appended by the getter.
        /// </summary>
        public static string registration_speed {
            get {
                return ResourceManager.GetString("registration_speed", resourceCulture);
            }
        }
        
        public static string registration_speed_for {
            get {
                return ResourceManager.GetString("registration_speed_for", resourceCulture);
            }
        }
        
        public static string registrations {
            get {
                return ResourceManager.GetString("registrations", resourceCulture);
            }
        }
        
        public static string registrations_on_the_student {
            get {
                return ResourceManager.GetString("registrations_on_the_student", resourceCulture);
            }
        }
        
        /// <summary>
        /// The halves meet after "restricted_access_", with the underscore kept on the first
        /// literal. The joined key equals the property name.
        /// </summary>
        public static string reject_these_it_rules_please_note_that_this_action_could_result_in_restricted_access_to_the_school_systems {
            get {
                return ResourceManager.GetString("reject_these_it_rules_please_note_that_this_action_could_result_in_restricted_access_" +
                        "to_the_school_systems", resourceCulture);
            }
        }
        
        /// <summary>
        /// remove starts a run of remove_ keys. Each is an independent lookup with the same call
        /// shape.
        /// </summary>
        public static string remove {
            get {
                return ResourceManager.GetString("remove", resourceCulture);
            }
        }
        
        public static string remove_activity {
            get {
                return ResourceManager.GetString("remove_activity", resourceCulture);
            }
        }
        
        public static string remove_block {
            get {
                return ResourceManager.GetString("remove_block", resourceCulture);
            }
        }
        
        /// <summary>
        /// remove_ceased_students_from_attendance_statistic returns text only. The getter does not
        /// filter or remove any data.
        /// </summary>
        public static string remove_ceased_students_from_attendance_statistic {
            get {
                return ResourceManager.GetString("remove_ceased_students_from_attendance_statistic", resourceCulture);
            }
        }
        
        public static string remove_exam {
            get {
                return ResourceManager.GetString("remove_exam", resourceCulture);
            }
        }
        
        public static string remove_from_list {
            get {
                return ResourceManager.GetString("remove_from_list", resourceCulture);
            }
        }
        
        public static string remove_selections_from_list {
            get {
                return ResourceManager.GetString("remove_selections_from_list", resourceCulture);
            }
        }
        
        /// <summary>
        /// remove_exam and remove_the_selected_exam are distinct keys and can hold different
        /// wording.
        /// </summary>
        public static string remove_the_selected_exam {
            get {
                return ResourceManager.GetString("remove_the_selected_exam", resourceCulture);
            }
        }
        
        public static string remove_user {
            get {
                return ResourceManager.GetString("remove_user", resourceCulture);
            }
        }
        
        /// <summary>
        /// repeat_new_password makes a single GetString call with no comparison of passwords.
        /// </summary>
        public static string repeat_new_password {
            get {
                return ResourceManager.GetString("repeat_new_password", resourceCulture);
            }
        }
        
        public static string report_as_sick {
            get {
                return ResourceManager.GetString("report_as_sick", resourceCulture);
            }
        }
        
        public static string report_as_well {
            get {
                return ResourceManager.GetString("report_as_well", resourceCulture);
            }
        }
        
        /// <summary>
        /// reports_for_the_school is a plain lookup with no parameters.
        /// </summary>
        public static string reports_for_the_school {
            get {
                return ResourceManager.GetString("reports_for_the_school", resourceCulture);
            }
        }
        
        /// <summary>
        /// reregistrations and reregistrations_for are two entries. The _for form gets nothing
        /// appended by this getter.
        /// </summary>
        public static string reregistrations {
            get {
                return ResourceManager.GetString("reregistrations", resourceCulture);
            }
        }
        
        public static string reregistrations_for {
            get {
                return ResourceManager.GetString("reregistrations_for", resourceCulture);
            }
        }
        
        public static string resend_sms {
            get {
                return ResourceManager.GetString("resend_sms", resourceCulture);
            }
        }
        
        /// <summary>
        /// reset and the reset_ keys after it are separate entries. reset_all_settings and
        /// reset_all_settings_to_default in particular are not derived from each other.
        /// </summary>
        public static string reset {
            get {
                return ResourceManager.GetString("reset", resourceCulture);
            }
        }
        
        public static string reset_all_settings {
            get {
                return ResourceManager.GetString("reset_all_settings", resourceCulture);
            }
        }
        
        public static string reset_all_settings_to_default {
            get {
                return ResourceManager.GetString("reset_all_settings_to_default", resourceCulture);
            }
        }
        
        /// <summary>
        /// reset_password, reset_password_for_a_user, reset_password_of_others and
        /// reset_your_password are four separate keys. Calling any of them changes no password.
        /// </summary>
        public static string reset_password {
            get {
                return ResourceManager.GetString("reset_password", resourceCulture);
            }
        }
        
        public static string reset_password_for_a_user {
            get {
                return ResourceManager.GetString("reset_password_for_a_user", resourceCulture);
            }
        }
        
        public static string reset_password_of_others {
            get {
                return ResourceManager.GetString("reset_password_of_others", resourceCulture);
            }
        }
        
        public static string reset_your_password {
            get {
                return ResourceManager.GetString("reset_your_password", resourceCulture);
            }
        }
        
        public static string reset_your_password_by_entering_your_ssn {
            get {
                return ResourceManager.GetString("reset_your_password_by_entering_your_ssn", resourceCulture);
            }
        }
        
        /// <summary>
        /// The resetitrules_ getters form header and text pairs for error and success, plus
        /// user_not_found. Each key is looked up on its own, so a pair can resolve independently of
        /// its partner.
        /// </summary>
        public static string resetitrules_error_header {
            get {
                return ResourceManager.GetString("resetitrules_error_header", resourceCulture);
            }
        }
        
        public static string resetitrules_error_text {
            get {
                return ResourceManager.GetString("resetitrules_error_text", resourceCulture);
            }
        }
        
        public static string resetitrules_success_header {
            get {
                return ResourceManager.GetString("resetitrules_success_header", resourceCulture);
            }
        }
        
        /// <summary>
        /// A success header and its text are read with two calls. Changing resourceCulture between
        /// the calls would let them come back in different cultures.
        /// </summary>
        public static string resetitrules_success_text {
            get {
                return ResourceManager.GetString("resetitrules_success_text", resourceCulture);
            }
        }
        
        public static string resetitrules_user_not_found {
            get {
                return ResourceManager.GetString("resetitrules_user_not_found", resourceCulture);
            }
        }
        
        public static string result {
            get {
                return ResourceManager.GetString("result", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is retrieveing_data as written, and the resource entry must match that sequence
        /// for the lookup to succeed.
        /// </summary>
        public static string retrieveing_data {
            get {
                return ResourceManager.GetString("retrieveing_data", resourceCulture);
            }
        }
        
        /// <summary>
        /// room and rooms are separate entries, and the getter does no pluralisation.
        /// </summary>
        public static string room {
            get {
                return ResourceManager.GetString("room", resourceCulture);
            }
        }
        
        public static string rooms {
            get {
                return ResourceManager.GetString("rooms", resourceCulture);
            }
        }
        
        public static string rules {
            get {
                return ResourceManager.GetString("rules", resourceCulture);
            }
        }
        
        /// <summary>
        /// same_period_last_year returns text only. No date arithmetic happens here.
        /// </summary>
        public static string same_period_last_year {
            get {
                return ResourceManager.GetString("same_period_last_year", resourceCulture);
            }
        }
        
        public static string saturday {
            get {
                return ResourceManager.GetString("saturday", resourceCulture);
            }
        }
        
        /// <summary>
        /// save begins a run of save_ keys. Each is a separate lookup, for example save_as_csv
        /// versus save_as_csv_file.
        /// </summary>
        public static string save {
            get {
                return ResourceManager.GetString("save", resourceCulture);
            }
        }
        
        public static string save_as_csv {
            get {
                return ResourceManager.GetString("save_as_csv", resourceCulture);
            }
        }
        
        public static string save_as_csv_file {
            get {
                return ResourceManager.GetString("save_as_csv_file", resourceCulture);
            }
        }
        
        public static string save_changes_to_this_exam {
            get {
                return ResourceManager.GetString("save_changes_to_this_exam", resourceCulture);
            }
        }
        
        /// <summary>
        /// save_design, save_list and save_settings only fetch text and persist nothing.
        /// </summary>
        public static string save_design {
            get {
                return ResourceManager.GetString("save_design", resourceCulture);
            }
        }
        
        public static string save_list {
            get {
                return ResourceManager.GetString("save_list", resourceCulture);
            }
        }
        
        public static string save_settings {
            get {
                return ResourceManager.GetString("save_settings", resourceCulture);
            }
        }
        
        public static string save_the_selected_template_as_a_csv_file {
            get {
                return ResourceManager.GetString("save_the_selected_template_as_a_csv_file", resourceCulture);
            }
        }
        
        public static string save_this_exam {
            get {
                return ResourceManager.GetString("save_this_exam", resourceCulture);
            }
        }
        
        /// <summary>
        /// saved is a distinct key from save and is not formed by adding a suffix at run time.
        /// </summary>
        public static string saved {
            get {
                return ResourceManager.GetString("saved", resourceCulture);
            }
        }
        
        public static string school_information {
            get {
                return ResourceManager.GetString("school_information", resourceCulture);
            }
        }
        
        public static string school_links {
            get {
                return ResourceManager.GetString("school_links", resourceCulture);
            }
        }
        
        public static string school_statistics {
            get {
                return ResourceManager.GetString("school_statistics", resourceCulture);
            }
        }
        
        /// <summary>
        /// schoolcommnunity and schoolcomunity, in the next getter, are two keys that differ by one
        /// letter. Each reads its own entry, and neither falls back to the other.
        /// </summary>
        public static string schoolcommnunity {
            get {
                return ResourceManager.GetString("schoolcommnunity", resourceCulture);
            }
        }
        
        public static string schoolcomunity {
            get {
                return ResourceManager.GetString("schoolcomunity", resourceCulture);
            }
        }
        
        /// <summary>
        /// schoolcomunity_department and schoolcomunity_room_number build on the schoolcomunity
        /// spelling. Their entries must use that spelling.
        /// </summary>
        public static string schoolcomunity_department {
            get {
                return ResourceManager.GetString("schoolcomunity_department", resourceCulture);
            }
        }
        
        public static string schoolcomunity_room_number {
            get {
                return ResourceManager.GetString("schoolcomunity_room_number", resourceCulture);
            }
        }
        
        public static string schoolhome_info {
            get {
                return ResourceManager.GetString("schoolhome_info", resourceCulture);
            }
        }
        
        /// <summary>
        /// schoolperiod is a key of its own, unrelated to period, although both appear in this
        /// class.
        /// </summary>
        public static string schoolperiod {
            get {
                return ResourceManager.GetString("schoolperiod", resourceCulture);
            }
        }
        
        /// <summary>
        /// search opens a run of search_ keys. Each makes a separate call with its own literal.
        /// </summary>
        public static string search {
            get {
                return ResourceManager.GetString("search", resourceCulture);
            }
        }
        
        public static string search_for_a_user_or_a_course {
            get {
                return ResourceManager.GetString("search_for_a_user_or_a_course", resourceCulture);
            }
        }
        
        public static string search_for_department {
            get {
                return ResourceManager.GetString("search_for_department", resourceCulture);
            }
        }
        
        public static string search_for_sms {
            get {
                return ResourceManager.GetString("search_for_sms", resourceCulture);
            }
        }
        
        public static string search_function {
            get {
                return ResourceManager.GetString("search_function", resourceCulture);
            }
        }
        
        /// <summary>
        /// search_results and searchresults are distinct keys, one with an underscore and one
        /// without. They can map to different entries.
        /// </summary>
        public static string search_results {
            get {
                return ResourceManager.GetString("search_results", resourceCulture);
            }
        }
        
        /// <summary>
        /// searchcriteria is joined without an underscore, and the lookup uses it exactly so.
        /// </summary>
        public static string searchcriteria {
            get {
                return ResourceManager.GetString("searchcriteria", resourceCulture);
            }
        }
        
        public static string searchresults {
            get {
                return ResourceManager.GetString("searchresults", resourceCulture);
            }
        }
        
        public static string section {
            get {
                return ResourceManager.GetString("section", resourceCulture);
            }
        }
        
        /// <summary>
        /// see_server_log_for_errors returns text only. The getter writes nothing to any log.
        /// </summary>
        public static string see_server_log_for_errors {
            get {
                return ResourceManager.GetString("see_server_log_for_errors", resourceCulture);
            }
        }
        
        public static string see_your_registered_absence {
            get {
                return ResourceManager.GetString("see_your_registered_absence", resourceCulture);
            }
        }
        
        public static string see_your_registered_grades {
            get {
                return ResourceManager.GetString("see_your_registered_grades", resourceCulture);
            }
        }
        
        /// <summary>
        /// select begins the largest run of keys in this class. Every select_ member is an
        /// independent pass-through with its own literal.
        /// </summary>
        public static string select {
            get {
                return ResourceManager.GetString("select", resourceCulture);
            }
        }
        
        public static string select_a_date {
            get {
                return ResourceManager.GetString("select_a_date", resourceCulture);
            }
        }
        
        public static string select_a_department {
            get {
                return ResourceManager.GetString("select_a_department", resourceCulture);
            }
        }
        
        public static string select_a_domain {
            get {
                return ResourceManager.GetString("select_a_domain", resourceCulture);
            }
        }
        
        public static string select_a_keyword_setting {
            get {
                return ResourceManager.GetString("select_a_keyword_setting", resourceCulture);
            }
        }
        
        public static string select_a_location {
            get {
                return ResourceManager.GetString("select_a_location", resourceCulture);
            }
        }
        
        public static string select_a_locationdepartment {
            get {
                return ResourceManager.GetString("select_a_locationdepartment", resourceCulture);
            }
        }
        
        public static string select_a_message {
            get {
                return ResourceManager.GetString("select_a_message", resourceCulture);
            }
        }
        
        public static string select_a_recipient {
            get {
                return ResourceManager.GetString("select_a_recipient", resourceCulture);
            }
        }
        
        /// <summary>
        /// select_a_setting and select_setting, further down, are separate keys, and so are
        /// select_a_message and select_message.
        /// </summary>
        public static string select_a_setting {
            get {
                return ResourceManager.GetString("select_a_setting", resourceCulture);
            }
        }
        
        public static string select_a_style_sheet {
            get {
                return ResourceManager.GetString("select_a_style_sheet", resourceCulture);
            }
        }
        
        public static string select_active_departments {
            get {
                return ResourceManager.GetString("select_active_departments", resourceCulture);
            }
        }
        
        public static string select_activity {
            get {
                return ResourceManager.GetString("select_activity", resourceCulture);
            }
        }
        
        public static string select_all {
            get {
                return ResourceManager.GetString("select_all", resourceCulture);
            }
        }
        
        public static string select_an_email_template {
            get {
                return ResourceManager.GetString("select_an_email_template", resourceCulture);
            }
        }
        
        public static string select_an_event_setting {
            get {
                return ResourceManager.GetString("select_an_event_setting", resourceCulture);
            }
        }
        
        public static string select_background_image {
            get {
                return ResourceManager.GetString("select_background_image", resourceCulture);
            }
        }
        
        public static string select_date {
            get {
                return ResourceManager.GetString("select_date", resourceCulture);
            }
        }
        
        /// <summary>
        /// select_end_date_from_calendar and select_start_date_from_calendar are independent.
        /// Neither getter inspects any date.
        /// </summary>
        public static string select_end_date_from_calendar {
            get {
                return ResourceManager.GetString("select_end_date_from_calendar", resourceCulture);
            }
        }
        
        /// <summary>
        /// select_english returns text only and does not change resourceCulture. A language switch
        /// would have to alter that member elsewhere.
        /// </summary>
        public static string select_english {
            get {
                return ResourceManager.GetString("select_english", resourceCulture);
            }
        }
        
        public static string select_events_to_be_assigned_to_event_setting {
            get {
                return ResourceManager.GetString("select_events_to_be_assigned_to_event_setting", resourceCulture);
            }
        }
        
        public static string select_exam_drive {
            get {
                return ResourceManager.GetString("select_exam_drive", resourceCulture);
            }
        }
        
        public static string select_exam_type {
            get {
                return ResourceManager.GetString("select_exam_type", resourceCulture);
            }
        }
        
        public static string select_group {
            get {
                return ResourceManager.GetString("select_group", resourceCulture);
            }
        }
        
        public static string select_group_folder_type {
            get {
                return ResourceManager.GetString("select_group_folder_type", resourceCulture);
            }
        }
        
        /// <summary>
        /// select_language and select_preferred_language are distinct keys looked up the same way.
        /// </summary>
        public static string select_language {
            get {
                return ResourceManager.GetString("select_language", resourceCulture);
            }
        }
        
        public static string select_message {
            get {
                return ResourceManager.GetString("select_message", resourceCulture);
            }
        }
        
        public static string select_news {
            get {
                return ResourceManager.GetString("select_news", resourceCulture);
            }
        }
        
        public static string select_one_of_the_available_features {
            get {
                return ResourceManager.GetString("select_one_of_the_available_features", resourceCulture);
            }
        }
        
        public static string select_one_of_the_available_features_or_perform_a_search {
            get {
                return ResourceManager.GetString("select_one_of_the_available_features_or_perform_a_search", resourceCulture);
            }
        }
        
        public static string select_one_of_the_available_templates {
            get {
                return ResourceManager.GetString("select_one_of_the_available_templates", resourceCulture);
            }
        }
        
        public static string select_period_for_comparison {
            get {
                return ResourceManager.GetString("select_period_for_comparison", resourceCulture);
            }
        }
        
        public static string select_preferred_language {
            get {
                return ResourceManager.GetString("select_preferred_language", resourceCulture);
            }
        }
        
        public static string select_rules_to_display_for_the_exam {
            get {
                return ResourceManager.GetString("select_rules_to_display_for_the_exam", resourceCulture);
            }
        }
        
        public static string select_setting {
            get {
                return ResourceManager.GetString("select_setting", resourceCulture);
            }
        }
        
        public static string select_start_date_from_calendar {
            get {
                return ResourceManager.GetString("select_start_date_from_calendar", resourceCulture);
            }
        }
        
        public static string select_template {
            get {
                return ResourceManager.GetString("select_template", resourceCulture);
            }
        }
        
        public static string select_text_from_template_or_enter_custom_text {
            get {
                return ResourceManager.GetString("select_text_from_template_or_enter_custom_text", resourceCulture);
            }
        }
        
        /// <summary>
        /// The halves meet inside "selected" ("..._have_been_s" + "elected_they_will_..."). The
        /// joined key equals the property name.
        /// </summary>
        public static string select_the_active_departments_which_you_will_use_to_make_rules_once_these_have_been_selected_they_will_be_available_in_the_dropdown_menu_under_departments {
            get {
                return ResourceManager.GetString("select_the_active_departments_which_you_will_use_to_make_rules_once_these_have_been_s" +
                        "elected_they_will_be_available_in_the_dropdown_menu_under_departments", resourceCulture);
            }
        }
        
        public static string select_the_method_for_calculating_percentages {
            get {
                return ResourceManager.GetString("select_the_method_for_calculating_percentages", resourceCulture);
            }
        }
        
        public static string select_the_services_you_wish_to_subscribe_to {
            get {
                return ResourceManager.GetString("select_the_services_you_wish_to_subscribe_to", resourceCulture);
            }
        }
        
        public static string select_to_receive_sms_with_the_new_password {
            get {
                return ResourceManager.GetString("select_to_receive_sms_with_the_new_password", resourceCulture);
            }
        }
        
        public static string select_users_who_have_access_to_the_folder {
            get {
                return ResourceManager.GetString("select_users_who_have_access_to_the_folder", resourceCulture);
            }
        }
        
        /// <summary>
        /// The selfie_ keys share a prefix only by naming. Each getter still performs its own
        /// lookup, and the prefix has no effect on the call.
        /// </summary>
        public static string selfie_choose_type_label {
            get {
                return ResourceManager.GetString("selfie_choose_type_label", resourceCulture);
            }
        }
        
        public static string selfie_grid_actions {
            get {
                return ResourceManager.GetString("selfie_grid_actions", resourceCulture);
            }
        }
        
        /// <summary>
        /// selfie_grid_active_image and selfie_grid_pending_image are separate entries, and neither
        /// getter reads any image.
        /// </summary>
        public static string selfie_grid_active_image {
            get {
                return ResourceManager.GetString("selfie_grid_active_image", resourceCulture);
            }
        }
        
        public static string selfie_grid_pending_image {
            get {
                return ResourceManager.GetString("selfie_grid_pending_image", resourceCulture);
            }
        }
        
        public static string selfie_grid_time {
            get {
                return ResourceManager.GetString("selfie_grid_time", resourceCulture);
            }
        }
        
        public static string selfie_grid_username {
            get {
                return ResourceManager.GetString("selfie_grid_username", resourceCulture);
            }
        }
        
        public static string selfie_header {
            get {
                return ResourceManager.GetString("selfie_header", resourceCulture);
            }
        }
        
        public static string selfie_module_header {
            get {
                return ResourceManager.GetString("selfie_module_header", resourceCulture);
            }
        }
        
        /// <summary>
        /// selfie_no_pending_images and selfie_no_rejected_images are distinct keys. Choosing
        /// between them is up to the caller.
        /// </summary>
        public static string selfie_no_pending_images {
            get {
                return ResourceManager.GetString("selfie_no_pending_images", resourceCulture);
            }
        }
        
        public static string selfie_no_rejected_images {
            get {
                return ResourceManager.GetString("selfie_no_rejected_images", resourceCulture);
            }
        }
        
        public static string selfie_none_selected_header {
            get {
                return ResourceManager.GetString("selfie_none_selected_header", resourceCulture);
            }
        }
        
        public static string selfie_none_selected_text {
            get {
                return ResourceManager.GetString("selfie_none_selected_text", resourceCulture);
            }
        }
        
        /// <summary>
        /// selfie_reject_cancel_button and selfie_reject_image_button are looked up independently,
        /// and neither performs an action.
        /// </summary>
        public static string selfie_reject_cancel_button {
            get {
                return ResourceManager.GetString("selfie_reject_cancel_button", resourceCulture);
            }
        }
        
        public static string selfie_reject_image_button {
            get {
                return ResourceManager.GetString("selfie_reject_image_button", resourceCulture);
            }
        }
        
        /// <summary>
        /// selfie_remove_image_button and selfie_remove_image_headline share a stem but hold
        /// separate text.
        /// </summary>
        public static string selfie_remove_image_button {
            get {
                return ResourceManager.GetString("selfie_remove_image_button", resourceCulture);
            }
        }
        
        public static string selfie_remove_image_headline {
            get {
                return ResourceManager.GetString("selfie_remove_image_headline", resourceCulture);
            }
        }
        
        public static string selfie_result_searchuser_label {
            get {
                return ResourceManager.GetString("selfie_result_searchuser_label", resourceCulture);
            }
        }
        
        public static string selfie_show_images_no_approval {
            get {
                return ResourceManager.GetString("selfie_show_images_no_approval", resourceCulture);
            }
        }
        
        public static string selfie_show_rejected_link {
            get {
                return ResourceManager.GetString("selfie_show_rejected_link", resourceCulture);
            }
        }
        
        public static string selfie_user_not_found {
            get {
                return ResourceManager.GetString("selfie_user_not_found", resourceCulture);
            }
        }
        
        public static string selfie_welcome_text {
            get {
                return ResourceManager.GetString("selfie_welcome_text", resourceCulture);
            }
        }
        
        public static string semester {
            get {
                return ResourceManager.GetString("semester", resourceCulture);
            }
        }
        
        /// <summary>
        /// send begins a run of send_ keys. Each calls GetString with its own literal and sends
        /// nothing.
        /// </summary>
        public static string send {
            get {
                return ResourceManager.GetString("send", resourceCulture);
            }
        }
        
        public static string send_alert {
            get {
                return ResourceManager.GetString("send_alert", resourceCulture);
            }
        }
        
        public static string send_an_sms_to_the_companys_contact_person {
            get {
                return ResourceManager.GetString("send_an_sms_to_the_companys_contact_person", resourceCulture);
            }
        }
        
        public static string send_an_sms_to_this_guardian {
            get {
                return ResourceManager.GetString("send_an_sms_to_this_guardian", resourceCulture);
            }
        }
        
        public static string send_as_email {
            get {
                return ResourceManager.GetString("send_as_email", resourceCulture);
            }
        }
        
        public static string send_copy_to_custom_mobile_number {
            get {
                return ResourceManager.GetString("send_copy_to_custom_mobile_number", resourceCulture);
            }
        }
        
        public static string send_copy_to_my_phone {
            get {
                return ResourceManager.GetString("send_copy_to_my_phone", resourceCulture);
            }
        }
        
        public static string send_message_to_user {
            get {
                return ResourceManager.GetString("send_message_to_user", resourceCulture);
            }
        }
        
        /// <summary>
        /// send_new_password_by_sms and send_new_passwords_by_sms differ by one letter and are two
        /// separate entries.
        /// </summary>
        public static string send_new_password_by_sms {
            get {
                return ResourceManager.GetString("send_new_password_by_sms", resourceCulture);
            }
        }
        
        public static string send_new_passwords_by_sms {
            get {
                return ResourceManager.GetString("send_new_passwords_by_sms", resourceCulture);
            }
        }
        
        public static string send_pin_code {
            get {
                return ResourceManager.GetString("send_pin_code", resourceCulture);
            }
        }
        
        /// <summary>
        /// send_sms, send_sms_alert and the send_sms_to_ keys are not composed from one another at
        /// run time.
        /// </summary>
        public static string send_sms {
            get {
                return ResourceManager.GetString("send_sms", resourceCulture);
            }
        }
        
        public static string send_sms_alert {
            get {
                return ResourceManager.GetString("send_sms_alert", resourceCulture);
            }
        }
        
        public static string send_sms_to_guardian {
            get {
                return ResourceManager.GetString("send_sms_to_guardian", resourceCulture);
            }
        }
        
        public static string send_sms_to_participants {
            get {
                return ResourceManager.GetString("send_sms_to_participants", resourceCulture);
            }
        }
        
        /// <summary>
        /// send_sms_to_participants_on_this_timetable_block mirrors
        /// print_participants_on_this_timetable_block in shape but uses its own key.
        /// </summary>
        public static string send_sms_to_participants_on_this_timetable_block {
            get {
                return ResourceManager.GetString("send_sms_to_participants_on_this_timetable_block", resourceCulture);
            }
        }
        
        public static string send_sms_to_selected_users {
            get {
                return ResourceManager.GetString("send_sms_to_selected_users", resourceCulture);
            }
        }
        
        public static string send_sms_to_this_course {
            get {
                return ResourceManager.GetString("send_sms_to_this_course", resourceCulture);
            }
        }
        
        public static string send_status {
            get {
                return ResourceManager.GetString("send_status", resourceCulture);
            }
        }
        
        public static string send_text_messages_to_selected_users_or_courses {
            get {
                return ResourceManager.GetString("send_text_messages_to_selected_users_or_courses", resourceCulture);
            }
        }
        
        public static string send_this_student_an_sms {
            get {
                return ResourceManager.GetString("send_this_student_an_sms", resourceCulture);
            }
        }
        
        public static string send_to_my_mail {
            get {
                return ResourceManager.GetString("send_to_my_mail", resourceCulture);
            }
        }
        
        public static string send_to_my_phone {
            get {
                return ResourceManager.GetString("send_to_my_phone", resourceCulture);
            }
        }
        
        public static string send_to_users {
            get {
                return ResourceManager.GetString("send_to_users", resourceCulture);
            }
        }
        
        /// <summary>
        /// sender and sender_domain are separate keys, and the getter returns text rather than any
        /// address.
        /// </summary>
        public static string sender {
            get {
                return ResourceManager.GetString("sender", resourceCulture);
            }
        }
        
        public static string sender_domain {
            get {
                return ResourceManager.GetString("sender_domain", resourceCulture);
            }
        }
        
        /// <summary>
        /// sending_alert and sending_in_progress are the last two keys here. Like the rest, they
        /// are plain pass-through lookups that hold no state.
        /// </summary>
        public static string sending_alert {
            get {
                return ResourceManager.GetString("sending_alert", resourceCulture);
            }
        }
        
        public static string sending_in_progress {
            get {
                return ResourceManager.GetString("sending_in_progress", resourceCulture);
            }
        }
    }
}
