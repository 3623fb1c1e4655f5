namespace FenvoRo.App_GlobalResources {
    public partial class Site {
        
        public static string click_for_details_on_this_teacher {
            get {
                return ResourceManager.GetString("click_for_details_on_this_teacher", resourceCulture);
            }
        }
        
        public static string click_here_to_see_the_full_error_description {
            get {
                return ResourceManager.GetString("click_here_to_see_the_full_error_description", resourceCulture);
            }
        }
        
        public static string click_here_to_view_delivery_status {
            get {
                return ResourceManager.GetString("click_here_to_view_delivery_status", resourceCulture);
            }
        }
        
        public static string click_the_appointment_to_view_available_actions {
            get {
                return ResourceManager.GetString("click_the_appointment_to_view_available_actions", resourceCulture);
            }
        }
        
        public static string click_to_add_the_note_to_lesson {
            get {
                return ResourceManager.GetString("click_to_add_the_note_to_lesson", resourceCulture);
            }
        }
        
        public static string click_to_block_this_hour {
            get {
                return ResourceManager.GetString("click_to_block_this_hour", resourceCulture);
            }
        }
        
        public static string click_to_change_block_status {
            get {
                return ResourceManager.GetString("click_to_change_block_status", resourceCulture);
            }
        }
        
        public static string click_to_check_status {
            get {
                return ResourceManager.GetString("click_to_check_status", resourceCulture);
            }
        }
        
        public static string click_to_create_a_note {
            get {
                return ResourceManager.GetString("click_to_create_a_note", resourceCulture);
            }
        }
        
        public static string click_to_create_note_on_this_lesson {
            get {
                return ResourceManager.GetString("click_to_create_note_on_this_lesson", resourceCulture);
            }
        }
        
        public static string click_to_edit {
            get {
                return ResourceManager.GetString("click_to_edit", resourceCulture);
            }
        }
        
        public static string click_to_edit_this_note {
            get {
                return ResourceManager.GetString("click_to_edit_this_note", resourceCulture);
            }
        }
        
        public static string click_to_enter_a_reason {
            get {
                return ResourceManager.GetString("click_to_enter_a_reason", resourceCulture);
            }
        }
        
        public static string click_to_expand {
            get {
                return ResourceManager.GetString("click_to_expand", resourceCulture);
            }
        }
        
        public static string click_to_list_course_members {
            get {
                return ResourceManager.GetString("click_to_list_course_members", resourceCulture);
            }
        }
        
        public static string click_to_print {
            get {
                return ResourceManager.GetString("click_to_print", resourceCulture);
            }
        }
        
        public static string click_to_register {
            get {
                return ResourceManager.GetString("click_to_register", resourceCulture);
            }
        }
        
        public static string click_to_remove_the_monitoring_of_this_student {
            get {
                return ResourceManager.GetString("click_to_remove_the_monitoring_of_this_student", resourceCulture);
            }
        }
        
        public static string click_to_see_course {
            get {
                return ResourceManager.GetString("click_to_see_course", resourceCulture);
            }
        }
        
        public static string click_to_see_the_distribution_for_courses {
            get {
                return ResourceManager.GetString("click_to_see_the_distribution_for_courses", resourceCulture);
            }
        }
        
        public static string click_to_select {
            get {
                return ResourceManager.GetString("click_to_select", resourceCulture);
            }
        }
        
        public static string click_to_select_end_date {
            get {
                return ResourceManager.GetString("click_to_select_end_date", resourceCulture);
            }
        }
        
        public static string click_to_select_start_date {
            get {
                return ResourceManager.GetString("click_to_select_start_date", resourceCulture);
            }
        }
        
        public static string click_to_send_sms {
            get {
                return ResourceManager.GetString("click_to_send_sms", resourceCulture);
            }
        }
        
        public static string click_to_show_details_for_this_student {
            get {
                return ResourceManager.GetString("click_to_show_details_for_this_student", resourceCulture);
            }
        }
        
        public static string click_to_show_progress_for_attendance {
            get {
                return ResourceManager.GetString("click_to_show_progress_for_attendance", resourceCulture);
            }
        }
        
        public static string click_to_sort {
            get {
                return ResourceManager.GetString("click_to_sort", resourceCulture);
            }
        }
        
        public static string click_to_switch_to_monthly_display {
            get {
                return ResourceManager.GetString("click_to_switch_to_monthly_display", resourceCulture);
            }
        }
        
        public static string click_to_unblock {
            get {
                return ResourceManager.GetString("click_to_unblock", resourceCulture);
            }
        }
        
        public static string click_to_view_all_courses_for_this_student {
            get {
                return ResourceManager.GetString("click_to_view_all_courses_for_this_student", resourceCulture);
            }
        }
        
        public static string click_to_view_participants_in_this_course {
            get {
                return ResourceManager.GetString("click_to_view_participants_in_this_course", resourceCulture);
            }
        }
        
        public static string click_to_view_the_users {
            get {
                return ResourceManager.GetString("click_to_view_the_users", resourceCulture);
            }
        }
        
        public static string close {
            get {
                return ResourceManager.GetString("close", resourceCulture);
            }
        }
        
        public static string close_this_window {
            get {
                return ResourceManager.GetString("close_this_window", resourceCulture);
            }
        }
        
        public static string closes_this_window {
            get {
                return ResourceManager.GetString("closes_this_window", resourceCulture);
            }
        }
        
        public static string col_institution_number {
            get {
                return ResourceManager.GetString("col_institution_number", resourceCulture);
            }
        }
        
        public static string col_referring_category {
            get {
                return ResourceManager.GetString("col_referring_category", resourceCulture);
            }
        }
        
        public static string col_student_number {
            get {
                return ResourceManager.GetString("col_student_number", resourceCulture);
            }
        }
        
        public static string comments {
            get {
                return ResourceManager.GetString("comments", resourceCulture);
            }
        }
        
        public static string compagny {
            get {
                return ResourceManager.GetString("compagny", resourceCulture);
            }
        }
        
        public static string company {
            get {
                return ResourceManager.GetString("company", resourceCulture);
            }
        }
        
        public static string company_info {
            get {
                return ResourceManager.GetString("company_info", resourceCulture);
            }
        }
        
        public static string consent {
            get {
                return ResourceManager.GetString("consent", resourceCulture);
            }
        }
        
        public static string consist_of {
            get {
                return ResourceManager.GetString("consist_of", resourceCulture);
            }
        }
        
        public static string content {
            get {
                return ResourceManager.GetString("content", resourceCulture);
            }
        }
        
        public static string control_panel {
            get {
                return ResourceManager.GetString("control_panel", resourceCulture);
            }
        }
        
        public static string control_students_progress_empty_fields_header {
            get {
                return ResourceManager.GetString("control_students_progress_empty_fields_header", resourceCulture);
            }
        }
        
        public static string control_students_progress_empty_fields_text {
            get {
                return ResourceManager.GetString("control_students_progress_empty_fields_text", resourceCulture);
            }
        }
        
        public static string control_students_progress_found_header {
            get {
                return ResourceManager.GetString("control_students_progress_found_header", resourceCulture);
            }
        }
        
        public static string control_students_progress_not_found_header {
            get {
                return ResourceManager.GetString("control_students_progress_not_found_header", resourceCulture);
            }
        }
        
        public static string control_students_progress_not_found_text {
            get {
                return ResourceManager.GetString("control_students_progress_not_found_text", resourceCulture);
            }
        }
        
        public static string control_students_progress_sli_users_table {
            get {
                return ResourceManager.GetString("control_students_progress_sli_users_table", resourceCulture);
            }
        }
        
        public static string control_students_progress_students_table {
            get {
                return ResourceManager.GetString("control_students_progress_students_table", resourceCulture);
            }
        }
        
        public static string correct_create_exception {
            get {
                return ResourceManager.GetString("correct_create_exception", resourceCulture);
            }
        }
        
        public static string could_not_delete_from_the_database {
            get {
                return ResourceManager.GetString("could_not_delete_from_the_database", resourceCulture);
            }
        }
        
        public static string could_not_find_any_users {
            get {
                return ResourceManager.GetString("could_not_find_any_users", resourceCulture);
            }
        }
        
        public static string counsellor {
            get {
                return ResourceManager.GetString("counsellor", resourceCulture);
            }
        }
        
        public static string counsellor_search {
            get {
                return ResourceManager.GetString("counsellor_search", resourceCulture);
            }
        }
        
        public static string course {
            get {
                return ResourceManager.GetString("course", resourceCulture);
            }
        }
        
        public static string course_count_for_today {
            get {
                return ResourceManager.GetString("course_count_for_today", resourceCulture);
            }
        }
        
        public static string courseactivity {
            get {
                return ResourceManager.GetString("courseactivity", resourceCulture);
            }
        }
        
        public static string courses {
            get {
                return ResourceManager.GetString("courses", resourceCulture);
            }
        }
        
        public static string courses_on_activity {
            get {
                return ResourceManager.GetString("courses_on_activity", resourceCulture);
            }
        }
        
        public static string courses_which_must_be_registered_with_absence {
            get {
                return ResourceManager.GetString("courses_which_must_be_registered_with_absence", resourceCulture);
            }
        }
        
        public static string courses_you_have_teached {
            get {
                return ResourceManager.GetString("courses_you_have_teached", resourceCulture);
            }
        }
        
        public static string courses_you_have_teached_the_last {
            get {
                return ResourceManager.GetString("courses_you_have_teached_the_last", resourceCulture);
            }
        }
        
        public static string create {
            get {
                return ResourceManager.GetString("create", resourceCulture);
            }
        }
        
        public static string create_a_new_recipient_use_the__symbol_to_separate_emails {
            get {
                return ResourceManager.GetString("create_a_new_recipient_use_the__symbol_to_separate_emails", resourceCulture);
            }
        }
        
        public static string create_a_new_setting_department_fields_will_be_pulled_from_the_students_table {
            get {
                return ResourceManager.GetString("create_a_new_setting_department_fields_will_be_pulled_from_the_students_table", resourceCulture);
            }
        }
        
        public static string create_absence_note_after_creation {
            get {
                return ResourceManager.GetString("create_absence_note_after_creation", resourceCulture);
            }
        }
        
        public static string create_block {
            get {
                return ResourceManager.GetString("create_block", resourceCulture);
            }
        }
        
        public static string create_course_exception {
            get {
                return ResourceManager.GetString("create_course_exception", resourceCulture);
            }
        }
        
        public static string create_exam_for_monitoring {
            get {
                return ResourceManager.GetString("create_exam_for_monitoring", resourceCulture);
            }
        }
        
        public static string create_guest_user {
            get {
                return ResourceManager.GetString("create_guest_user", resourceCulture);
            }
        }
        
        public static string create_link {
            get {
                return ResourceManager.GetString("create_link", resourceCulture);
            }
        }
        
        public static string create_manage_exceptions_in_relation_to_registration_of_absence {
            get {
                return ResourceManager.GetString("create_manage_exceptions_in_relation_to_registration_of_absence", resourceCulture);
            }
        }
        
        public static string create_manual_exam {
            get {
                return ResourceManager.GetString("create_manual_exam", resourceCulture);
            }
        }
        
        public static string create_monitoring_for {
            get {
                return ResourceManager.GetString("create_monitoring_for", resourceCulture);
            }
        }
        
        public static string create_multiple_users {
            get {
                return ResourceManager.GetString("create_multiple_users", resourceCulture);
            }
        }
        
        public static string create_new {
            get {
                return ResourceManager.GetString("create_new", resourceCulture);
            }
        }
        
        public static string create_new_design {
            get {
                return ResourceManager.GetString("create_new_design", resourceCulture);
            }
        }
        
        public static string create_new_group {
            get {
                return ResourceManager.GetString("create_new_group", resourceCulture);
            }
        }
        
        public static string create_new_link {
            get {
                return ResourceManager.GetString("create_new_link", resourceCulture);
            }
        }
        
        public static string create_new_manual_exam {
            get {
                return ResourceManager.GetString("create_new_manual_exam", resourceCulture);
            }
        }
        
        public static string create_new_monitoring {
            get {
                return ResourceManager.GetString("create_new_monitoring", resourceCulture);
            }
        }
        
        public static string create_new_note {
            get {
                return ResourceManager.GetString("create_new_note", resourceCulture);
            }
        }
        
        public static string create_new_page {
            get {
                return ResourceManager.GetString("create_new_page", resourceCulture);
            }
        }
        
        public static string create_new_portal {
            get {
                return ResourceManager.GetString("create_new_portal", resourceCulture);
            }
        }
        
        public static string create_new_recipient {
            get {
                return ResourceManager.GetString("create_new_recipient", resourceCulture);
            }
        }
        
        public static string create_new_user {
            get {
                return ResourceManager.GetString("create_new_user", resourceCulture);
            }
        }
        
        public static string create_note_for_all_selected_timetable_blocks {
            get {
                return ResourceManager.GetString("create_note_for_all_selected_timetable_blocks", resourceCulture);
            }
        }
        
        public static string create_note_for_the_student {
            get {
                return ResourceManager.GetString("create_note_for_the_student", resourceCulture);
            }
        }
        
        public static string create_or_edit_groups_for_use_in_eg_projects {
            get {
                return ResourceManager.GetString("create_or_edit_groups_for_use_in_eg_projects", resourceCulture);
            }
        }
        
        public static string create_or_manage_guest_users {
            get {
                return ResourceManager.GetString("create_or_manage_guest_users", resourceCulture);
            }
        }
        
        public static string create_or_manage_multiple_users {
            get {
                return ResourceManager.GetString("create_or_manage_multiple_users", resourceCulture);
            }
        }
        
        public static string create_page {
            get {
                return ResourceManager.GetString("create_page", resourceCulture);
            }
        }
        
        public static string create_registration {
            get {
                return ResourceManager.GetString("create_registration", resourceCulture);
            }
        }
        
        public static string create_your_own_links {
            get {
                return ResourceManager.GetString("create_your_own_links", resourceCulture);
            }
        }
        
        public static string created {
            get {
                return ResourceManager.GetString("created", resourceCulture);
            }
        }
        
        public static string created_by {
            get {
                return ResourceManager.GetString("created_by", resourceCulture);
            }
        }
        
        public static string creation_status {
            get {
                return ResourceManager.GetString("creation_status", resourceCulture);
            }
        }
        
        public static string current_blocks {
            get {
                return ResourceManager.GetString("current_blocks", resourceCulture);
            }
        }
        
        public static string current_month {
            get {
                return ResourceManager.GetString("current_month", resourceCulture);
            }
        }
        
        public static string current_semester {
            get {
                return ResourceManager.GetString("current_semester", resourceCulture);
            }
        }
        
        public static string current_week {
            get {
                return ResourceManager.GetString("current_week", resourceCulture);
            }
        }
        
        public static string custom_text {
            get {
                return ResourceManager.GetString("custom_text", resourceCulture);
            }
        }
        
        public static string daily_timetable_for {
            get {
                return ResourceManager.GetString("daily_timetable_for", resourceCulture);
            }
        }
        
        public static string daily_view {
            get {
                return ResourceManager.GetString("daily_view", resourceCulture);
            }
        }
        
        public static string danish_dk {
            get {
                return ResourceManager.GetString("danish_dk", resourceCulture);
            }
        }
        
        public static string database_timeout {
            get {
                return ResourceManager.GetString("database_timeout", resourceCulture);
            }
        }
        
        public static string date {
            get {
                return ResourceManager.GetString("date", resourceCulture);
            }
        }
        
        public static string day {
            get {
                return ResourceManager.GetString("day", resourceCulture);
            }
        }
        
        public static string days {
            get {
                return ResourceManager.GetString("days", resourceCulture);
            }
        }
        
        public static string days_back {
            get {
                return ResourceManager.GetString("days_back", resourceCulture);
            }
        }
        
        public static string days_since {
            get {
                return ResourceManager.GetString("days_since", resourceCulture);
            }
        }
        
        public static string december {
            get {
                return ResourceManager.GetString("december", resourceCulture);
            }
        }
        
        public static string decline_group {
            get {
                return ResourceManager.GetString("decline_group", resourceCulture);
            }
        }
        
        public static string decline_usercreated_group {
            get {
                return ResourceManager.GetString("decline_usercreated_group", resourceCulture);
            }
        }
        
        public static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        public static string delete_exception {
            get {
                return ResourceManager.GetString("delete_exception", resourceCulture);
            }
        }
        
        public static string delete_existing_group {
            get {
                return ResourceManager.GetString("delete_existing_group", resourceCulture);
            }
        }
        
        public static string delete_group {
            get {
                return ResourceManager.GetString("delete_group", resourceCulture);
            }
        }
        
        public static string delete_guest_user {
            get {
                return ResourceManager.GetString("delete_guest_user", resourceCulture);
            }
        }
        
        public static string delete_link {
            get {
                return ResourceManager.GetString("delete_link", resourceCulture);
            }
        }
        
        public static string delete_my_info {
            get {
                return ResourceManager.GetString("delete_my_info", resourceCulture);
            }
        }
        
        public static string delete_page {
            get {
                return ResourceManager.GetString("delete_page", resourceCulture);
            }
        }
        
        public static string delete_portal {
            get {
                return ResourceManager.GetString("delete_portal", resourceCulture);
            }
        }
        
        public static string delivery {
            get {
                return ResourceManager.GetString("delivery", resourceCulture);
            }
        }
        
        public static string department {
            get {
                return ResourceManager.GetString("department", resourceCulture);
            }
        }
        
        public static string department_name {
            get {
                return ResourceManager.GetString("department_name", resourceCulture);
            }
        }
        
        public static string departments {
            get {
                return ResourceManager.GetString("departments", resourceCulture);
            }
        }
        
        public static string description {
            get {
                return ResourceManager.GetString("description", resourceCulture);
            }
        }
        
        public static string details {
            get {
                return ResourceManager.GetString("details", resourceCulture);
            }
        }
        
        public static string digitalpost_send_to_users {
            get {
                return ResourceManager.GetString("digitalpost_send_to_users", resourceCulture);
            }
        }
        
        public static string digitalpost_send_to_users_tooltip {
            get {
                return ResourceManager.GetString("digitalpost_send_to_users_tooltip", resourceCulture);
            }
        }
        
        public static string digits {
            get {
                return ResourceManager.GetString("digits", resourceCulture);
            }
        }
        
        public static string disable {
            get {
                return ResourceManager.GetString("disable", resourceCulture);
            }
        }
        
        public static string disagree {
            get {
                return ResourceManager.GetString("disagree", resourceCulture);
            }
        }
        
        public static string display_of_activities_and_courses {
            get {
                return ResourceManager.GetString("display_of_activities_and_courses", resourceCulture);
            }
        }
        
        public static string display_watermark_at {
            get {
                return ResourceManager.GetString("display_watermark_at", resourceCulture);
            }
        }
        
        public static string distribution_of_abence {
            get {
                return ResourceManager.GetString("distribution_of_abence", resourceCulture);
            }
        }
        
        public static string dkk_in {
            get {
                return ResourceManager.GetString("dkk_in", resourceCulture);
            }
        }
        
        public static string dkk_on {
            get {
                return ResourceManager.GetString("dkk_on", resourceCulture);
            }
        }
        
        public static string dkk_savedfor {
            get {
                return ResourceManager.GetString("dkk_savedfor", resourceCulture);
            }
        }
        
        public static string do_not_show {
            get {
                return ResourceManager.GetString("do_not_show", resourceCulture);
            }
        }
        
        public static string do_not_use_visual_indications {
            get {
                return ResourceManager.GetString("do_not_use_visual_indications", resourceCulture);
            }
        }
        
        public static string do_you_want_to_check_the_user_in_or_out {
            get {
                return ResourceManager.GetString("do_you_want_to_check_the_user_in_or_out", resourceCulture);
            }
        }
        
        public static string do_you_want_to_delete {
            get {
                return ResourceManager.GetString("do_you_want_to_delete", resourceCulture);
            }
        }
        
        public static string do_you_want_to_return_to_the_front_page {
            get {
                return ResourceManager.GetString("do_you_want_to_return_to_the_front_page", resourceCulture);
            }
        }
        
        public static string do_you_wish_to_remove_it_anyway {
            get {
                return ResourceManager.GetString("do_you_wish_to_remove_it_anyway", resourceCulture);
            }
        }
        
        public static string domain {
            get {
                return ResourceManager.GetString("domain", resourceCulture);
            }
        }
        
        public static string drag_to_change {
            get {
                return ResourceManager.GetString("drag_to_change", resourceCulture);
            }
        }
        
        public static string duration {
            get {
                return ResourceManager.GetString("duration", resourceCulture);
            }
        }
        
        public static string duration_exceeded_max_allowed_number_of_days_are {
            get {
                return ResourceManager.GetString("duration_exceeded_max_allowed_number_of_days_are", resourceCulture);
            }
        }
        
        public static string edit {
            get {
                return ResourceManager.GetString("edit", resourceCulture);
            }
        }
        
        public static string edit_exam {
            get {
                return ResourceManager.GetString("edit_exam", resourceCulture);
            }
        }
        
        public static string edit_existing_group {
            get {
                return ResourceManager.GetString("edit_existing_group", resourceCulture);
            }
        }
        
        public static string edit_future_exam {
            get {
                return ResourceManager.GetString("edit_future_exam", resourceCulture);
            }
        }
        
        public static string edit_group {
            get {
                return ResourceManager.GetString("edit_group", resourceCulture);
            }
        }
        
        public static string edit_guest_user {
            get {
                return ResourceManager.GetString("edit_guest_user", resourceCulture);
            }
        }
        
        public static string edit_link {
            get {
                return ResourceManager.GetString("edit_link", resourceCulture);
            }
        }
        
        public static string edit_list {
            get {
                return ResourceManager.GetString("edit_list", resourceCulture);
            }
        }
        
        public static string edit_monitoring {
            get {
                return ResourceManager.GetString("edit_monitoring", resourceCulture);
            }
        }
        
        public static string edit_monitoring_for {
            get {
                return ResourceManager.GetString("edit_monitoring_for", resourceCulture);
            }
        }
        
        public static string edit_multiple_users {
            get {
                return ResourceManager.GetString("edit_multiple_users", resourceCulture);
            }
        }
        
        public static string edit_note_for {
            get {
                return ResourceManager.GetString("edit_note_for", resourceCulture);
            }
        }
        
        public static string edit_page {
            get {
                return ResourceManager.GetString("edit_page", resourceCulture);
            }
        }
        
        public static string edit_selected_exam {
            get {
                return ResourceManager.GetString("edit_selected_exam", resourceCulture);
            }
        }
        
        public static string edit_selected_multiple_users {
            get {
                return ResourceManager.GetString("edit_selected_multiple_users", resourceCulture);
            }
        }
        
        public static string education {
            get {
                return ResourceManager.GetString("education", resourceCulture);
            }
        }
        
        public static string education_name {
            get {
                return ResourceManager.GetString("education_name", resourceCulture);
            }
        }
        
        public static string educations_under_this {
            get {
                return ResourceManager.GetString("educations_under_this", resourceCulture);
            }
        }
        
        public static string email_forwarding_is_off {
            get {
                return ResourceManager.GetString("email_forwarding_is_off", resourceCulture);
            }
        }
        
        public static string email_forwarding_is_on {
            get {
                return ResourceManager.GetString("email_forwarding_is_on", resourceCulture);
            }
        }
        
        public static string email_template {
            get {
                return ResourceManager.GetString("email_template", resourceCulture);
            }
        }
        
        public static string email_the_selected_printout_directly_to_the_users {
            get {
                return ResourceManager.GetString("email_the_selected_printout_directly_to_the_users", resourceCulture);
            }
        }
        
        public static string email_the_selected_printout_to_your_own_mailbox {
            get {
                return ResourceManager.GetString("email_the_selected_printout_to_your_own_mailbox", resourceCulture);
            }
        }
        
        public static string emails_hashave_been_sent {
            get {
                return ResourceManager.GetString("emails_hashave_been_sent", resourceCulture);
            }
        }
        
        public static string emails_sent {
            get {
                return ResourceManager.GetString("emails_sent", resourceCulture);
            }
        }
        
        public static string employee {
            get {
                return ResourceManager.GetString("employee", resourceCulture);
            }
        }
        
        public static string employee_sick_statistics {
            get {
                return ResourceManager.GetString("employee_sick_statistics", resourceCulture);
            }
        }
        
        public static string employee_welcome_text__must_be_specified_in_the_configurator {
            get {
                return ResourceManager.GetString("employee_welcome_text__must_be_specified_in_the_configurator", resourceCulture);
            }
        }
        
        public static string employees {
            get {
                return ResourceManager.GetString("employees", resourceCulture);
            }
        }
        
        public static string empty_sms {
            get {
                return ResourceManager.GetString("empty_sms", resourceCulture);
            }
        }
        
        public static string enable {
            get {
                return ResourceManager.GetString("enable", resourceCulture);
            }
        }
        
        public static string enable_and_disable_users {
            get {
                return ResourceManager.GetString("enable_and_disable_users", resourceCulture);
            }
        }
        
        public static string enabledisable_user {
            get {
                return ResourceManager.GetString("enabledisable_user", resourceCulture);
            }
        }
        
        public static string end {
            get {
                return ResourceManager.GetString("end", resourceCulture);
            }
        }
        
        public static string end_date {
            get {
                return ResourceManager.GetString("end_date", resourceCulture);
            }
        }
        
        public static string end_date_is_invalid {
            get {
                return ResourceManager.GetString("end_date_is_invalid", resourceCulture);
            }
        }
        
        public static string enddate {
            get {
                return ResourceManager.GetString("enddate", resourceCulture);
            }
        }
        
        public static string english_eng {
            get {
                return ResourceManager.GetString("english_eng", resourceCulture);
            }
        }
        
        public static string enrolled_in_courses {
            get {
                return ResourceManager.GetString("enrolled_in_courses", resourceCulture);
            }
        }
        
        public static string enter_a_chosen_password {
            get {
                return ResourceManager.GetString("enter_a_chosen_password", resourceCulture);
            }
        }
        
        public static string enter_a_chosen_username {
            get {
                return ResourceManager.GetString("enter_a_chosen_username", resourceCulture);
            }
        }
        
        public static string enter_a_custom_mobile_number {
            get {
                return ResourceManager.GetString("enter_a_custom_mobile_number", resourceCulture);
            }
        }
        
        public static string enter_a_custom_textmessage_or_select_one_of_the_predefined_messages {
            get {
                return ResourceManager.GetString("enter_a_custom_textmessage_or_select_one_of_the_predefined_messages", resourceCulture);
            }
        }
        
        public static string enter_a_group_name_for_these_users {
            get {
                return ResourceManager.GetString("enter_a_group_name_for_these_users", resourceCulture);
            }
        }
        
        public static string enter_a_note_for_this_student {
            get {
                return ResourceManager.GetString("enter_a_note_for_this_student", resourceCulture);
            }
        }
        
        public static string enter_a_reason_for_your_absence {
            get {
                return ResourceManager.GetString("enter_a_reason_for_your_absence", resourceCulture);
            }
        }
        
        public static string enter_any_additional_information {
            get {
                return ResourceManager.GetString("enter_any_additional_information", resourceCulture);
            }
        }
        
        public static string enter_company_name {
            get {
                return ResourceManager.GetString("enter_company_name", resourceCulture);
            }
        }
        
        public static string enter_date_for_exam {
            get {
                return ResourceManager.GetString("enter_date_for_exam", resourceCulture);
            }
        }
        
        public static string enter_end_date {
            get {
                return ResourceManager.GetString("enter_end_date", resourceCulture);
            }
        }
        
        public static string enter_end_time_for_this_exam {
            get {
                return ResourceManager.GetString("enter_end_time_for_this_exam", resourceCulture);
            }
        }
        
        public static string enter_expiration_date_if_needed {
            get {
                return ResourceManager.GetString("enter_expiration_date_if_needed", resourceCulture);
            }
        }
        
        public static string enter_group_name {
            get {
                return ResourceManager.GetString("enter_group_name", resourceCulture);
            }
        }
        
        public static string enter_licenseplate {
            get {
                return ResourceManager.GetString("enter_licenseplate", resourceCulture);
            }
        }
        
        public static string enter_mobile_number {
            get {
                return ResourceManager.GetString("enter_mobile_number", resourceCulture);
            }
        }
        
        public static string enter_note {
            get {
                return ResourceManager.GetString("enter_note", resourceCulture);
            }
        }
        
        public static string enter_reason {
            get {
                return ResourceManager.GetString("enter_reason", resourceCulture);
            }
        }
        
        public static string enter_registration {
            get {
                return ResourceManager.GetString("enter_registration", resourceCulture);
            }
        }
        
        public static string enter_required_rules_for_this_new_exam {
            get {
                return ResourceManager.GetString("enter_required_rules_for_this_new_exam", resourceCulture);
            }
        }
        
        public static string enter_search_text {
            get {
                return ResourceManager.GetString("enter_search_text", resourceCulture);
            }
        }
        
        public static string enter_start_date {
            get {
                return ResourceManager.GetString("enter_start_date", resourceCulture);
            }
        }
        
        public static string enter_start_time_for_this_exam {
            get {
                return ResourceManager.GetString("enter_start_time_for_this_exam", resourceCulture);
            }
        }
        
        public static string enter_the_4digit_code_that_you_received_by_sms_or_email {
            get {
                return ResourceManager.GetString("enter_the_4digit_code_that_you_received_by_sms_or_email", resourceCulture);
            }
        }
        
        public static string enter_the_desired_group_name_and_add_members_to_the_group {
            get {
                return ResourceManager.GetString("enter_the_desired_group_name_and_add_members_to_the_group", resourceCulture);
            }
        }
        
        public static string enter_the_desired_number_of_users {
            get {
                return ResourceManager.GetString("enter_the_desired_number_of_users", resourceCulture);
            }
        }
        
        public static string enter_the_number_of_minutes {
            get {
                return ResourceManager.GetString("enter_the_number_of_minutes", resourceCulture);
            }
        }
        
        public static string enter_the_number_you_wish_to_use_when_receiving_an_sms {
            get {
                return ResourceManager.GetString("enter_the_number_you_wish_to_use_when_receiving_an_sms", resourceCulture);
            }
        }
        
        public static string enter_username {
            get {
                return ResourceManager.GetString("enter_username", resourceCulture);
            }
        }
        
        public static string enter_your_current_password_this_field_is_required {
            get {
                return ResourceManager.GetString("enter_your_current_password_this_field_is_required", resourceCulture);
            }
        }
        
        public static string enter_your_email {
            get {
                return ResourceManager.GetString("enter_your_email", resourceCulture);
            }
        }
        
        public static string enter_your_external_email_address {
            get {
                return ResourceManager.GetString("enter_your_external_email_address", resourceCulture);
            }
        }
        
        public static string enter_your_mobile_number {
            get {
                return ResourceManager.GetString("enter_your_mobile_number", resourceCulture);
            }
        }
        
        public static string enter_your_mobile_number_or_email_address {
            get {
                return ResourceManager.GetString("enter_your_mobile_number_or_email_address", resourceCulture);
            }
        }
        
        public static string enter_your_new_password_remember_that_the_new_password_must_meet_the_rules_of_complexity_this_field_is_required {
            get {
                return ResourceManager.GetString("enter_your_new_password_remember_that_the_new_password_must_meet_the_rules_of_complexity_this_field_is_required", resourceCulture);
            }
        }
        
        public static string enter_your_username {
            get {
                return ResourceManager.GetString("enter_your_username", resourceCulture);
            }
        }
        
        public static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        
        public static string error__no_status_can_be_found {
            get {
                return ResourceManager.GetString("error__no_status_can_be_found", resourceCulture);
            }
        }
        
        public static string error__not_sent {
            get {
                return ResourceManager.GetString("error__not_sent", resourceCulture);
            }
        }
        
        public static string error__not_sent_sent_as_email {
            get {
                return ResourceManager.GetString("error__not_sent_sent_as_email", resourceCulture);
            }
        }
        
        public static string error__password_not_strong_enough {
            get {
                return ResourceManager.GetString("error__password_not_strong_enough", resourceCulture);
            }
        }
        
        public static string error_during_creation {
            get {
                return ResourceManager.GetString("error_during_creation", resourceCulture);
            }
        }
        
        public static string error_during_deletion {
            get {
                return ResourceManager.GetString("error_during_deletion", resourceCulture);
            }
        }
        
        public static string error_during_removal_of_block {
            get {
                return ResourceManager.GetString("error_during_removal_of_block", resourceCulture);
            }
        }
        
        public static string error_during_reset_of_password {
            get {
                return ResourceManager.GetString("error_during_reset_of_password", resourceCulture);
            }
        }
        
        public static string error_during_reset_of_your_password {
            get {
                return ResourceManager.GetString("error_during_reset_of_your_password", resourceCulture);
            }
        }
        
        public static string error_during_update_of_users {
            get {
                return ResourceManager.GetString("error_during_update_of_users", resourceCulture);
            }
        }
        
        public static string error_page {
            get {
                return ResourceManager.GetString("error_page", resourceCulture);
            }
        }
    }
}
