namespace FenvoRo.App_GlobalResources {
    public partial class Site {

        public static string there_are_no_pending_pictures {
            get {
                return ResourceManager.GetString("there_are_no_pending_pictures", resourceCulture);
            }
        }
        
        public static string there_are_no_rejected_pictures {
            get {
                return ResourceManager.GetString("there_are_no_rejected_pictures", resourceCulture);
            }
        }
        
        public static string there_is {
            get {
                return ResourceManager.GetString("there_is", resourceCulture);
            }
        }
        
        public static string there_is_new_information_about_this_person {
            get {
                return ResourceManager.GetString("there_is_new_information_about_this_person", resourceCulture);
            }
        }
        
        public static string there_is_notes_on_this_student {
            get {
                return ResourceManager.GetString("there_is_notes_on_this_student", resourceCulture);
            }
        }
        
        public static string there_is_sent {
            get {
                return ResourceManager.GetString("there_is_sent", resourceCulture);
            }
        }
        
        public static string these_rules_help_to_ensure_that_it_facilities_are_used_according_to_the_schools_guidelines {
            get {
                return ResourceManager.GetString("these_rules_help_to_ensure_that_it_facilities_are_used_according_to_the_schools_guide" +
                        "lines", resourceCulture);
            }
        }
        
        public static string this_appointment_is_blocked {
            get {
                return ResourceManager.GetString("this_appointment_is_blocked", resourceCulture);
            }
        }
        
        public static string this_block_is_created_by_another_user {
            get {
                return ResourceManager.GetString("this_block_is_created_by_another_user", resourceCulture);
            }
        }
        
        public static string this_is_calculated_from_ther_attendance_for_the_last_10_lessons {
            get {
                return ResourceManager.GetString("this_is_calculated_from_ther_attendance_for_the_last_10_lessons", resourceCulture);
            }
        }
        
        public static string this_month {
            get {
                return ResourceManager.GetString("this_month", resourceCulture);
            }
        }
        
        public static string this_panel_shows_absence_as_graph_over_time {
            get {
                return ResourceManager.GetString("this_panel_shows_absence_as_graph_over_time", resourceCulture);
            }
        }
        
        public static string this_panel_shows_absence_sms_messages_sent_from_the_student {
            get {
                return ResourceManager.GetString("this_panel_shows_absence_sms_messages_sent_from_the_student", resourceCulture);
            }
        }
        
        public static string this_panel_shows_all_available_information_about_the_student {
            get {
                return ResourceManager.GetString("this_panel_shows_all_available_information_about_the_student", resourceCulture);
            }
        }
        
        public static string this_panel_shows_notes_for_the_student {
            get {
                return ResourceManager.GetString("this_panel_shows_notes_for_the_student", resourceCulture);
            }
        }
        
        public static string this_students_absence_has_been_climbing_over_the_last_10_of_lessons {
            get {
                return ResourceManager.GetString("this_students_absence_has_been_climbing_over_the_last_10_of_lessons", resourceCulture);
            }
        }
        
        public static string this_students_absence_has_been_declining_over_the_last_10_of_lessons {
            get {
                return ResourceManager.GetString("this_students_absence_has_been_declining_over_the_last_10_of_lessons", resourceCulture);
            }
        }
        
        public static string this_students_absence_has_been_stable {
            get {
                return ResourceManager.GetString("this_students_absence_has_been_stable", resourceCulture);
            }
        }
        
        public static string this_user_has_been_added_manually {
            get {
                return ResourceManager.GetString("this_user_has_been_added_manually", resourceCulture);
            }
        }
        
        public static string this_user_has_been_excluded {
            get {
                return ResourceManager.GetString("this_user_has_been_excluded", resourceCulture);
            }
        }
        
        public static string thursday {
            get {
                return ResourceManager.GetString("thursday", resourceCulture);
            }
        }
        
        public static string time {
            get {
                return ResourceManager.GetString("time", resourceCulture);
            }
        }
        
        public static string times {
            get {
                return ResourceManager.GetString("times", resourceCulture);
            }
        }
        
        public static string timetable {
            get {
                return ResourceManager.GetString("timetable", resourceCulture);
            }
        }
        
        public static string timetable_changes {
            get {
                return ResourceManager.GetString("timetable_changes", resourceCulture);
            }
        }
        
        public static string timetable_for {
            get {
                return ResourceManager.GetString("timetable_for", resourceCulture);
            }
        }
        
        public static string timetable_view {
            get {
                return ResourceManager.GetString("timetable_view", resourceCulture);
            }
        }
        
        public static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        
        public static string to {
            get {
                return ResourceManager.GetString("to", resourceCulture);
            }
        }
        
        public static string to_access_further_features_click_the_padlock_and_log_on {
            get {
                return ResourceManager.GetString("to_access_further_features_click_the_padlock_and_log_on", resourceCulture);
            }
        }
        
        public static string to_assign_papercut_bricks {
            get {
                return ResourceManager.GetString("to_assign_papercut_bricks", resourceCulture);
            }
        }
        
        public static string to_begin_a_search_type_in_the_search_box {
            get {
                return ResourceManager.GetString("to_begin_a_search_type_in_the_search_box", resourceCulture);
            }
        }
        
        public static string to_create_a_profile_you_must_have_been_entered_in_the_system_if_you_cannot_log_in_please_contact_the_school {
            get {
                return ResourceManager.GetString("to_create_a_profile_you_must_have_been_entered_in_the_system_if_you_cannot_log_in_ple" +
                        "ase_contact_the_school", resourceCulture);
            }
        }
        
        public static string to_function_optimally_the_picture_must_be_770520_px {
            get {
                return ResourceManager.GetString("to_function_optimally_the_picture_must_be_770520_px", resourceCulture);
            }
        }
        
        public static string to_perform_the_desired_function_you_must_first_select_a_user_or_a_course {
            get {
                return ResourceManager.GetString("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course", resourceCulture);
            }
        }
        
        public static string to_use_an_international_number_please_enter__country_code_before_the_number {
            get {
                return ResourceManager.GetString("to_use_an_international_number_please_enter_+country_code_before_the_number", resourceCulture);
            }
        }
        
        public static string to_use_the_schools_it_equipment_you_mustaccept_the_schools_it_rules {
            get {
                return ResourceManager.GetString("to_use_the_schools_it_equipment_you_mustaccept_the_schools_it_rules", resourceCulture);
            }
        }
        
        public static string today {
            get {
                return ResourceManager.GetString("today", resourceCulture);
            }
        }
        
        public static string today_there_are {
            get {
                return ResourceManager.GetString("today_there_are", resourceCulture);
            }
        }
        
        public static string todays_timetable {
            get {
                return ResourceManager.GetString("todays_timetable", resourceCulture);
            }
        }
        
        public static string too_many_selected {
            get {
                return ResourceManager.GetString("too_many_selected", resourceCulture);
            }
        }
        
        public static string total_absence {
            get {
                return ResourceManager.GetString("total_absence", resourceCulture);
            }
        }
        
        public static string total_absence_for_all_you_lessons {
            get {
                return ResourceManager.GetString("total_absence_for_all_you_lessons", resourceCulture);
            }
        }
        
        public static string total_number {
            get {
                return ResourceManager.GetString("total_number", resourceCulture);
            }
        }
        
        public static string transfer_exam {
            get {
                return ResourceManager.GetString("transfer_exam", resourceCulture);
            }
        }
        
        public static string transfer_exam_for_handling {
            get {
                return ResourceManager.GetString("transfer_exam_for_handling", resourceCulture);
            }
        }
        
        public static string try_again {
            get {
                return ResourceManager.GetString("try_again", resourceCulture);
            }
        }
        
        public static string try_again_or_contact_the_it_department {
            get {
                return ResourceManager.GetString("try_again_or_contact_the_it_department", resourceCulture);
            }
        }
        
        public static string tuesday {
            get {
                return ResourceManager.GetString("tuesday", resourceCulture);
            }
        }
        
        public static string turn_suggestions_off {
            get {
                return ResourceManager.GetString("turn_suggestions_off", resourceCulture);
            }
        }
        
        public static string turn_suggestions_on {
            get {
                return ResourceManager.GetString("turn_suggestions_on", resourceCulture);
            }
        }
        
        public static string type {
            get {
                return ResourceManager.GetString("type", resourceCulture);
            }
        }
        
        public static string type_of_exam {
            get {
                return ResourceManager.GetString("type_of_exam", resourceCulture);
            }
        }
        
        public static string type_subheader_dk {
            get {
                return ResourceManager.GetString("type_subheader_dk", resourceCulture);
            }
        }
        
        public static string type_subheader_eng {
            get {
                return ResourceManager.GetString("type_subheader_eng", resourceCulture);
            }
        }
        
        public static string type_welcome_header_dk {
            get {
                return ResourceManager.GetString("type_welcome_header_dk", resourceCulture);
            }
        }
        
        public static string type_welcome_header_eng {
            get {
                return ResourceManager.GetString("type_welcome_header_eng", resourceCulture);
            }
        }
        
        public static string ums_attendance_statistics {
            get {
                return ResourceManager.GetString("ums_attendance_statistics", resourceCulture);
            }
        }
        
        public static string unable_to_create_news {
            get {
                return ResourceManager.GetString("unable_to_create_news", resourceCulture);
            }
        }
        
        public static string unable_to_delete_news {
            get {
                return ResourceManager.GetString("unable_to_delete_news", resourceCulture);
            }
        }
        
        public static string unable_to_find {
            get {
                return ResourceManager.GetString("unable_to_find", resourceCulture);
            }
        }
        
        public static string unable_to_find_domain_user_to_use_for_reset {
            get {
                return ResourceManager.GetString("unable_to_find_domain_user_to_use_for_reset", resourceCulture);
            }
        }
        
        public static string unable_to_find_group_with_privileges_to_reset_password {
            get {
                return ResourceManager.GetString("unable_to_find_group_with_privileges_to_reset_password", resourceCulture);
            }
        }
        
        public static string unable_to_find_neither_mobile_number_or_email_for_the_selected_users_nothing_has_been_sent {
            get {
                return ResourceManager.GetString("unable_to_find_neither_mobile_number_or_email_for_the_selected_users_nothing_has_been" +
                        "_sent", resourceCulture);
            }
        }
        
        public static string unable_to_find_the_ssn_number_entered {
            get {
                return ResourceManager.GetString("unable_to_find_the_ssn_number_entered", resourceCulture);
            }
        }
        
        public static string unable_to_save_information {
            get {
                return ResourceManager.GetString("unable_to_save_information", resourceCulture);
            }
        }
        
        public static string unable_to_save_picture {
            get {
                return ResourceManager.GetString("unable_to_save_picture", resourceCulture);
            }
        }
        
        public static string unable_to_send_the_sms {
            get {
                return ResourceManager.GetString("unable_to_send_the_sms", resourceCulture);
            }
        }
        
        public static string unable_to_update_news {
            get {
                return ResourceManager.GetString("unable_to_update_news", resourceCulture);
            }
        }
        
        public static string unable_to_write_to_database {
            get {
                return ResourceManager.GetString("unable_to_write_to_database", resourceCulture);
            }
        }
        
        public static string unknown {
            get {
                return ResourceManager.GetString("unknown", resourceCulture);
            }
        }
        
        public static string update {
            get {
                return ResourceManager.GetString("update", resourceCulture);
            }
        }
        
        public static string update_my_info_and_close_window {
            get {
                return ResourceManager.GetString("update_my_info_and_close_window", resourceCulture);
            }
        }
        
        public static string update_your_profile_picture {
            get {
                return ResourceManager.GetString("update_your_profile_picture", resourceCulture);
            }
        }
        
        public static string upload_picture {
            get {
                return ResourceManager.GetString("upload_picture", resourceCulture);
            }
        }
        
        public static string upn {
            get {
                return ResourceManager.GetString("upn", resourceCulture);
            }
        }
        
        public static string use_attendance_watermark {
            get {
                return ResourceManager.GetString("use_attendance_watermark", resourceCulture);
            }
        }
        
        public static string use_percentages_calculated_for_the_current_schoolperiod {
            get {
                return ResourceManager.GetString("use_percentages_calculated_for_the_current_schoolperiod", resourceCulture);
            }
        }
        
        public static string user {
            get {
                return ResourceManager.GetString("user", resourceCulture);
            }
        }
        
        public static string user_has_been_disabled {
            get {
                return ResourceManager.GetString("user_has_been_disabled", resourceCulture);
            }
        }
        
        public static string user_not_found_in_ad {
            get {
                return ResourceManager.GetString("user_not_found_in_ad", resourceCulture);
            }
        }
        
        public static string user_or_password_not_entered_under_service_accounts_in_the_configurator {
            get {
                return ResourceManager.GetString("user_or_password_not_entered_under_service_accounts_in_the_configurator", resourceCulture);
            }
        }
        
        public static string username {
            get {
                return ResourceManager.GetString("username", resourceCulture);
            }
        }
        
        public static string usernames {
            get {
                return ResourceManager.GetString("usernames", resourceCulture);
            }
        }
        
        public static string users {
            get {
                return ResourceManager.GetString("users", resourceCulture);
            }
        }
        
        public static string users_password_has_been_changed {
            get {
                return ResourceManager.GetString("users_password_has_been_changed", resourceCulture);
            }
        }
        
        public static string users_will_be_alerted {
            get {
                return ResourceManager.GetString("users_will_be_alerted", resourceCulture);
            }
        }
        
        public static string vælg_dansk {
            get {
                return ResourceManager.GetString("vælg_dansk", resourceCulture);
            }
        }
        
        public static string valid {
            get {
                return ResourceManager.GetString("valid", resourceCulture);
            }
        }
        
        public static string valid_csv_file {
            get {
                return ResourceManager.GetString("valid_csv_file", resourceCulture);
            }
        }
        
        public static string view_members {
            get {
                return ResourceManager.GetString("view_members", resourceCulture);
            }
        }
        
        public static string view_or_edit_the_info_registered_in_the_system {
            get {
                return ResourceManager.GetString("view_or_edit_the_info_registered_in_the_system", resourceCulture);
            }
        }
        
        public static string view_scheduled_activities {
            get {
                return ResourceManager.GetString("view_scheduled_activities", resourceCulture);
            }
        }
        
        public static string view_username_of_members {
            get {
                return ResourceManager.GetString("view_username_of_members", resourceCulture);
            }
        }
        
        public static string viewing_students {
            get {
                return ResourceManager.GetString("viewing_students", resourceCulture);
            }
        }
        
        public static string visible {
            get {
                return ResourceManager.GetString("visible", resourceCulture);
            }
        }
        
        public static string visible_for_the {
            get {
                return ResourceManager.GetString("visible_for_the", resourceCulture);
            }
        }
        
        public static string visiblity {
            get {
                return ResourceManager.GetString("visiblity", resourceCulture);
            }
        }
        
        public static string visit_our_welcome_portal {
            get {
                return ResourceManager.GetString("visit_our_welcome_portal", resourceCulture);
            }
        }
        
        public static string Waiting_for_creation {
            get {
                return ResourceManager.GetString("Waiting_for_creation", resourceCulture);
            }
        }
        
        public static string Waiting_for_update {
            get {
                return ResourceManager.GetString("Waiting_for_update", resourceCulture);
            }
        }
        
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
        
        public static string warning_you_are_about_to_send_an_alert_message {
            get {
                return ResourceManager.GetString("warning_you_are_about_to_send_an_alert_message", resourceCulture);
            }
        }
        
        public static string web {
            get {
                return ResourceManager.GetString("web", resourceCulture);
            }
        }
        
        public static string web_timetable {
            get {
                return ResourceManager.GetString("web_timetable", resourceCulture);
            }
        }
        
        public static string webcam_not_found {
            get {
                return ResourceManager.GetString("webcam_not_found", resourceCulture);
            }
        }
        
        public static string website {
            get {
                return ResourceManager.GetString("website", resourceCulture);
            }
        }
        
        public static string webtimetable_create_homework {
            get {
                return ResourceManager.GetString("webtimetable_create_homework", resourceCulture);
            }
        }
        
        public static string webtimetable_create_note {
            get {
                return ResourceManager.GetString("webtimetable_create_note", resourceCulture);
            }
        }
        
        public static string webtimetable_edit_homework {
            get {
                return ResourceManager.GetString("webtimetable_edit_homework", resourceCulture);
            }
        }
        
        public static string webtimetable_edit_note {
            get {
                return ResourceManager.GetString("webtimetable_edit_note", resourceCulture);
            }
        }
        
        public static string webtimetable_register_absence {
            get {
                return ResourceManager.GetString("webtimetable_register_absence", resourceCulture);
            }
        }
        
        public static string webtimetable_select_sms_template {
            get {
                return ResourceManager.GetString("webtimetable_select_sms_template", resourceCulture);
            }
        }
        
        public static string webtimetable_send_sms {
            get {
                return ResourceManager.GetString("webtimetable_send_sms", resourceCulture);
            }
        }
        
        public static string webtimetable_send_sms_headline {
            get {
                return ResourceManager.GetString("webtimetable_send_sms_headline", resourceCulture);
            }
        }
        
        public static string webtimetable_sms_content {
            get {
                return ResourceManager.GetString("webtimetable_sms_content", resourceCulture);
            }
        }
        
        public static string wednesday {
            get {
                return ResourceManager.GetString("wednesday", resourceCulture);
            }
        }
        
        public static string week {
            get {
                return ResourceManager.GetString("week", resourceCulture);
            }
        }
        
        public static string weekly_report_for_the_period {
            get {
                return ResourceManager.GetString("weekly_report_for_the_period", resourceCulture);
            }
        }
        
        public static string weekly_timetable_for {
            get {
                return ResourceManager.GetString("weekly_timetable_for", resourceCulture);
            }
        }
        
        public static string weekly_view {
            get {
                return ResourceManager.GetString("weekly_view", resourceCulture);
            }
        }
        
        public static string weeks {
            get {
                return ResourceManager.GetString("weeks", resourceCulture);
            }
        }
        
        public static string welcome {
            get {
                return ResourceManager.GetString("welcome", resourceCulture);
            }
        }
        
        public static string welcome_setup {
            get {
                return ResourceManager.GetString("welcome_setup", resourceCulture);
            }
        }
        
        public static string welcome_to_ums {
            get {
                return ResourceManager.GetString("welcome_to_ums", resourceCulture);
            }
        }
        
        public static string well {
            get {
                return ResourceManager.GetString("well", resourceCulture);
            }
        }
        
        public static string when_you_enter_your_snn_you_will_be_able_to_reset_your_password {
            get {
                return ResourceManager.GetString("when_you_enter_your_snn_you_will_be_able_to_reset_your_password", resourceCulture);
            }
        }
        
        public static string whoops__you_have_discovered_a_bug_in_our_system {
            get {
                return ResourceManager.GetString("whoops__you_have_discovered_a_bug_in_our_system", resourceCulture);
            }
        }
        
        public static string why_have_not_you_signed_up_for_the_sms_services_o {
            get {
                return ResourceManager.GetString("why_have_not_you_signed_up_for_the_sms_services_o", resourceCulture);
            }
        }
        
        public static string why_is_it_called_a_bug {
            get {
                return ResourceManager.GetString("why_is_it_called_a_bug", resourceCulture);
            }
        }
        
        public static string with_current_pattern {
            get {
                return ResourceManager.GetString("with_current_pattern", resourceCulture);
            }
        }
        
        public static string with_full_attendance {
            get {
                return ResourceManager.GetString("with_full_attendance", resourceCulture);
            }
        }
        
        public static string with_noshow {
            get {
                return ResourceManager.GetString("with_noshow", resourceCulture);
            }
        }
        
        public static string work_mobile {
            get {
                return ResourceManager.GetString("work_mobile", resourceCulture);
            }
        }
        
        public static string work_phone {
            get {
                return ResourceManager.GetString("work_phone", resourceCulture);
            }
        }
        
        public static string wrong_administrator_or_password {
            get {
                return ResourceManager.GetString("wrong_administrator_or_password", resourceCulture);
            }
        }
        
        public static string wrong_old_password {
            get {
                return ResourceManager.GetString("wrong_old_password", resourceCulture);
            }
        }
        
        public static string wrong_username {
            get {
                return ResourceManager.GetString("wrong_username", resourceCulture);
            }
        }
        
        public static string y {
            get {
                return ResourceManager.GetString("y", resourceCulture);
            }
        }
        
        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
        
        public static string yes_please {
            get {
                return ResourceManager.GetString("yes_please", resourceCulture);
            }
        }
        
        public static string you_are_a_member_of_these_groups {
            get {
                return ResourceManager.GetString("you_are_a_member_of_these_groups", resourceCulture);
            }
        }
        
        public static string you_are_about_to_alert_all_users_on_the_selected_location {
            get {
                return ResourceManager.GetString("you_are_about_to_alert_all_users_on_the_selected_location", resourceCulture);
            }
        }
        
        public static string you_are_about_to_check_in_the {
            get {
                return ResourceManager.GetString("you_are_about_to_check_in_the", resourceCulture);
            }
        }
        
        public static string you_are_currently_registered_as_sick {
            get {
                return ResourceManager.GetString("you_are_currently_registered_as_sick", resourceCulture);
            }
        }
        
        public static string you_are_monitoring_this_student {
            get {
                return ResourceManager.GetString("you_are_monitoring_this_student", resourceCulture);
            }
        }
        
        public static string you_are_not_enrolled_in_any_activities {
            get {
                return ResourceManager.GetString("you_are_not_enrolled_in_any_activities", resourceCulture);
            }
        }
        
        public static string you_are_not_monitoring_any_students_you_can_add_monitoring_on_the_students_statpage {
            get {
                return ResourceManager.GetString("you_are_not_monitoring_any_students_you_can_add_monitoring_on_the_students_statpage", resourceCulture);
            }
        }
        
        public static string you_are_not_monitoring_anybody {
            get {
                return ResourceManager.GetString("you_are_not_monitoring_anybody", resourceCulture);
            }
        }
        
        public static string you_are_now_registered_as_being_well {
            get {
                return ResourceManager.GetString("you_are_now_registered_as_being_well", resourceCulture);
            }
        }
        
        public static string you_are_now_registered_as_sick_ {
            get {
                return ResourceManager.GetString("you_are_now_registered_as_sick_", resourceCulture);
            }
        }
        
        public static string you_can_contact_our_support_on_tel {
            get {
                return ResourceManager.GetString("you_can_contact_our_support_on_tel", resourceCulture);
            }
        }
        
        public static string you_can_only_disable_one_user_at_a_time {
            get {
                return ResourceManager.GetString("you_can_only_disable_one_user_at_a_time", resourceCulture);
            }
        }
        
        public static string you_can_only_edit_one_group_at_a_time {
            get {
                return ResourceManager.GetString("you_can_only_edit_one_group_at_a_time", resourceCulture);
            }
        }
        
        public static string you_can_only_edit_one_guest_user_at_a_time {
            get {
                return ResourceManager.GetString("you_can_only_edit_one_guest_user_at_a_time", resourceCulture);
            }
        }
        
        public static string you_can_only_edit_one_user_at_a_time {
            get {
                return ResourceManager.GetString("you_can_only_edit_one_user_at_a_time", resourceCulture);
            }
        }
        
        public static string you_can_only_select_one_activity {
            get {
                return ResourceManager.GetString("you_can_only_select_one_activity", resourceCulture);
            }
        }
        
        public static string you_can_only_select_one_link_at_a_time_try_again {
            get {
                return ResourceManager.GetString("you_can_only_select_one_link_at_a_time_try_again", resourceCulture);
            }
        }
        
        public static string you_can_register_as_sick_here_note_that_both_end_date_and_message_are_optional {
            get {
                return ResourceManager.GetString("you_can_register_as_sick_here_note_that_both_end_date_and_message_are_optional", resourceCulture);
            }
        }
        
        public static string you_cannot_use_sms_subscription_before_you_have_registered_a_mobile_number {
            get {
                return ResourceManager.GetString("you_cannot_use_sms_subscription_before_you_have_registered_a_mobile_number", resourceCulture);
            }
        }
        
        public static string you_did_not_enter_anything_in_the_required_fields {
            get {
                return ResourceManager.GetString("you_did_not_enter_anything_in_the_required_fields", resourceCulture);
            }
        }
        
        public static string you_did_not_send_any_sms_messages_within_the_selected_range {
            get {
                return ResourceManager.GetString("you_did_not_send_any_sms_messages_within_the_selected_range", resourceCulture);
            }
        }
        
        public static string you_do_not_have_access_to_block {
            get {
                return ResourceManager.GetString("you_do_not_have_access_to_block", resourceCulture);
            }
        }
        
        public static string you_do_not_have_access_to_block_one_or_more_of_the_selected_users {
            get {
                return ResourceManager.GetString("you_do_not_have_access_to_block_one_or_more_of_the_selected_users", resourceCulture);
            }
        }
        
        public static string you_do_not_have_access_to_block_this_class {
            get {
                return ResourceManager.GetString("you_do_not_have_access_to_block_this_class", resourceCulture);
            }
        }
        
        public static string you_do_not_have_access_to_reset_password_for_one_or_more_of_the_selected_users {
            get {
                return ResourceManager.GetString("you_do_not_have_access_to_reset_password_for_one_or_more_of_the_selected_users", resourceCulture);
            }
        }
        
        public static string you_do_not_have_any_missing_registrations {
            get {
                return ResourceManager.GetString("you_do_not_have_any_missing_registrations", resourceCulture);
            }
        }
        
        public static string you_have_changed_your_password_using_ums_web {
            get {
                return ResourceManager.GetString("you_have_changed_your_password_using_ums_web", resourceCulture);
            }
        }
        
        public static string you_have_no_absence_registered {
            get {
                return ResourceManager.GetString("you_have_no_absence_registered", resourceCulture);
            }
        }
        
        public static string you_have_no_scheduled_activities {
            get {
                return ResourceManager.GetString("you_have_no_scheduled_activities", resourceCulture);
            }
        }
        
        public static string you_have_not_sent_any_sms_messages_within_the_past {
            get {
                return ResourceManager.GetString("you_have_not_sent_any_sms_messages_within_the_past", resourceCulture);
            }
        }
        
        public static string you_have_not_teached_any_courses {
            get {
                return ResourceManager.GetString("you_have_not_teached_any_courses", resourceCulture);
            }
        }
        
        public static string you_have_not_teached_any_courses_the_last {
            get {
                return ResourceManager.GetString("you_have_not_teached_any_courses_the_last", resourceCulture);
            }
        }
        
        public static string you_have_not_teached_any_students {
            get {
                return ResourceManager.GetString("you_have_not_teached_any_students", resourceCulture);
            }
        }
        
        public static string you_have_not_teached_any_students_the_last {
            get {
                return ResourceManager.GetString("you_have_not_teached_any_students_the_last", resourceCulture);
            }
        }
        
        public static string you_have_now_been_created_as_guest_user_at {
            get {
                return ResourceManager.GetString("you_have_now_been_created_as_guest_user_at", resourceCulture);
            }
        }
        
        public static string you_have_selected {
            get {
                return ResourceManager.GetString("you_have_selected", resourceCulture);
            }
        }
        
        public static string you_have_selected_1_recipient {
            get {
                return ResourceManager.GetString("you_have_selected_1_recipient", resourceCulture);
            }
        }
        
        public static string you_have_selected_the_user {
            get {
                return ResourceManager.GetString("you_have_selected_the_user", resourceCulture);
            }
        }
        
        public static string you_have_sent {
            get {
                return ResourceManager.GetString("you_have_sent", resourceCulture);
            }
        }
        
        public static string you_havent_teached_any_classes {
            get {
                return ResourceManager.GetString("you_havent_teached_any_classes", resourceCulture);
            }
        }
        
        public static string you_havent_teached_any_classes_the_last {
            get {
                return ResourceManager.GetString("you_havent_teached_any_classes_the_last", resourceCulture);
            }
        }
        
        public static string you_may_not_select_users_and_activities_at_the_same_time {
            get {
                return ResourceManager.GetString("you_may_not_select_users_and_activities_at_the_same_time", resourceCulture);
            }
        }
        
        public static string you_may_only_delete_one_group_at_a_time {
            get {
                return ResourceManager.GetString("you_may_only_delete_one_group_at_a_time", resourceCulture);
            }
        }
        
        public static string you_may_only_select_multiple_users {
            get {
                return ResourceManager.GetString("you_may_only_select_multiple_users", resourceCulture);
            }
        }
        
        public static string you_may_only_select_one_courseperson_at_a_time {
            get {
                return ResourceManager.GetString("you_may_only_select_one_courseperson_at_a_time", resourceCulture);
            }
        }
        
        public static string you_must_choose_a_csv_file_containing_the_guestusers_that_you_need_to_have_created {
            get {
                return ResourceManager.GetString("you_must_choose_a_csv_file_containing_the_guestusers_that_you_need_to_have_created", resourceCulture);
            }
        }
        
        public static string you_no_longer_subscribe_to_this_sms_service_for {
            get {
                return ResourceManager.GetString("you_no_longer_subscribe_to_this_sms_service_for", resourceCulture);
            }
        }
        
        public static string you_will_receive_a_confirmation_sms {
            get {
                return ResourceManager.GetString("you_will_receive_a_confirmation_sms", resourceCulture);
            }
        }
        
        public static string you_will_receive_an_sms_code_that_you_need_to_log_in_if_you_do_not_receive_an_sms_you_can_sign_in_with_an_email_code {
            get {
                return ResourceManager.GetString("you_will_receive_an_sms_code_that_you_need_to_log_in_if_you_do_not_receive_an_sms_you" +
                        "_can_sign_in_with_an_email_code", resourceCulture);
            }
        }
        
        public static string you_will_receive_an_sms_confirmation {
            get {
                return ResourceManager.GetString("you_will_receive_an_sms_confirmation", resourceCulture);
            }
        }
        
        public static string your_absence_past {
            get {
                return ResourceManager.GetString("your_absence_past", resourceCulture);
            }
        }
        
        public static string your_account_has_now_been_created {
            get {
                return ResourceManager.GetString("your_account_has_now_been_created", resourceCulture);
            }
        }
        
        public static string your_activities {
            get {
                return ResourceManager.GetString("your_activities", resourceCulture);
            }
        }
        
        public static string your_change_is_registered_but_there_was_an_error_during_sending_of_confirmation_sms {
            get {
                return ResourceManager.GetString("your_change_is_registered_but_there_was_an_error_during_sending_of_confirmation_sms", resourceCulture);
            }
        }
        
        public static string your_courses {
            get {
                return ResourceManager.GetString("your_courses", resourceCulture);
            }
        }
        
        public static string your_current_absence_percentage {
            get {
                return ResourceManager.GetString("your_current_absence_percentage", resourceCulture);
            }
        }
        
        public static string your_features {
            get {
                return ResourceManager.GetString("your_features", resourceCulture);
            }
        }
        
        public static string your_functions {
            get {
                return ResourceManager.GetString("your_functions", resourceCulture);
            }
        }
        
        public static string your_future_sick_registration_has_been_changed {
            get {
                return ResourceManager.GetString("your_future_sick_registration_has_been_changed", resourceCulture);
            }
        }
        
        public static string your_group_memberships_do_not_grant_the_rights_to_enabledisable {
            get {
                return ResourceManager.GetString("your_group_memberships_do_not_grant_the_rights_to_enabledisable", resourceCulture);
            }
        }
        
        public static string your_info {
            get {
                return ResourceManager.GetString("your_info", resourceCulture);
            }
        }
        
        public static string your_info_was_updated_but_it_was_not_possible_to_send_sms_confirmation {
            get {
                return ResourceManager.GetString("your_info_was_updated_but_it_was_not_possible_to_send_sms_confirmation", resourceCulture);
            }
        }
        
        public static string your_information {
            get {
                return ResourceManager.GetString("your_information", resourceCulture);
            }
        }
        
        public static string your_list_contains {
            get {
                return ResourceManager.GetString("your_list_contains", resourceCulture);
            }
        }
        
        public static string your_missing_registrations {
            get {
                return ResourceManager.GetString("your_missing_registrations", resourceCulture);
            }
        }
        
        public static string your_number_has_now_been_deleted {
            get {
                return ResourceManager.GetString("your_number_has_now_been_deleted", resourceCulture);
            }
        }
        
        public static string your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms {
            get {
                return ResourceManager.GetString("your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms", resourceCulture);
            }
        }
        
        public static string your_operating_system_or_browser_is_not_completely_supported_so_some_functions_may_not_be_operational {
            get {
                return ResourceManager.GetString("your_operating_system_or_browser_is_not_completely_supported_so_some_functions_may_not" +
                        "_be_operational", resourceCulture);
            }
        }
    }
}
