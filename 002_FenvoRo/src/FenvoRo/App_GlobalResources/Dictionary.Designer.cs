namespace FenvoRo.App_GlobalResources {
    public partial class Site {
        /// <summary>
        ///  Looks up a localized string similar to Sent.
        /// </summary>
        public static string sent {
            get {
                return ResourceManager.GetString("sent", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sent to external gateway for sending..
        /// </summary>
        public static string sent_to_gateway {
            get {
                return ResourceManager.GetString("sent_to_gateway", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to September.
        /// </summary>
        public static string september {
            get {
                return ResourceManager.GetString("september", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Session expired.
        /// </summary>
        public static string session_expired {
            get {
                return ResourceManager.GetString("session_expired", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Set up new welcome portal.
        /// </summary>
        public static string set_up_new_welcome_portal {
            get {
                return ResourceManager.GetString("set_up_new_welcome_portal", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to This portal must be named differently from existing portals.
        /// </summary>
        public static string set_up_new_welcome_portal_this_portal_must_be_named_differently_from_existing_portals {
            get {
                return ResourceManager.GetString("set_up_new_welcome_portal_this_portal_must_be_named_differently_from_existing_" +
                        "portals", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Settings.
        /// </summary>
        public static string settings {
            get {
                return ResourceManager.GetString("settings", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Settings regarding statistics.
        /// </summary>
        public static string settings_regarding_statistic {
            get {
                return ResourceManager.GetString("settings_regarding_statistic", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup.
        /// </summary>
        public static string setup {
            get {
                return ResourceManager.GetString("setup", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup a monitoring pattern for the student. Message will be send 1 hour after the event.
        /// </summary>
        public static string setup_a_monitoring_pattern_for_the_student_messsages_will_be_send_one_hour_after_the_event {
            get {
                return ResourceManager.GetString("setup_a_monitoring_pattern_for_the_student_messsages_will_be_send_one_hour_after_" +
                        "the_event", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of departments.
        /// </summary>
        public static string setup_of_departments {
            get {
                return ResourceManager.GetString("setup_of_departments", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of event settings.
        /// </summary>
        public static string setup_of_event_settings {
            get {
                return ResourceManager.GetString("setup_of_event_settings", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of events.
        /// </summary>
        public static string setup_of_events {
            get {
                return ResourceManager.GetString("setup_of_events", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of recipients.
        /// </summary>
        public static string setup_of_recipients {
            get {
                return ResourceManager.GetString("setup_of_recipients", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of sick absence for employees.
        /// </summary>
        public static string setup_of_sick_absence_for_employees {
            get {
                return ResourceManager.GetString("setup_of_sick_absence_for_employees", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Setup of SMS keywords.
        /// </summary>
        public static string setup_of_sms_keywords {
            get {
                return ResourceManager.GetString("setup_of_sms_keywords", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Short description.
        /// </summary>
        public static string short_description {
            get {
                return ResourceManager.GetString("short_description", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show.
        /// </summary>
        public static string show {
            get {
                return ResourceManager.GetString("show", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show 48 hours.
        /// </summary>
        public static string show_48_hours {
            get {
                return ResourceManager.GetString("show_48_hours", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show 90 days back.
        /// </summary>
        public static string show_90_days_back {
            get {
                return ResourceManager.GetString("show_90_days_back", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show active activities.
        /// </summary>
        public static string show_active_activities {
            get {
                return ResourceManager.GetString("show_active_activities", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show address on map.
        /// </summary>
        public static string show_address_on_map {
            get {
                return ResourceManager.GetString("show_address_on_map", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all.
        /// </summary>
        public static string show_all {
            get {
                return ResourceManager.GetString("show_all", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all history.
        /// </summary>
        public static string show_all_history {
            get {
                return ResourceManager.GetString("show_all_history", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all registrations.
        /// </summary>
        public static string show_all_registrations {
            get {
                return ResourceManager.GetString("show_all_registrations", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all sms messages sent.
        /// </summary>
        public static string show_all_sms_messages_sent {
            get {
                return ResourceManager.GetString("show_all_sms_messages_sent", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all your classes.
        /// </summary>
        public static string show_all_your_classes {
            get {
                return ResourceManager.GetString("show_all_your_classes", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all your courses.
        /// </summary>
        public static string show_all_your_courses {
            get {
                return ResourceManager.GetString("show_all_your_courses", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show all your students.
        /// </summary>
        public static string show_all_your_students {
            get {
                return ResourceManager.GetString("show_all_your_students", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show attendance for current semester starting from {0}.
        /// </summary>
        public static string show_attendance_for_current_semester_starting {
            get {
                return ResourceManager.GetString("show_attendance_for_current_semester_starting", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show blocks.
        /// </summary>
        public static string show_blocks {
            get {
                return ResourceManager.GetString("show_blocks", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show both active and ceased students.
        /// </summary>
        public static string show_both_active_and_ceased_students {
            get {
                return ResourceManager.GetString("show_both_active_and_ceased_students", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show details.
        /// </summary>
        public static string show_details {
            get {
                return ResourceManager.GetString("show_details", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show details for the activity.
        /// </summary>
        public static string show_details_for_the_activity {
            get {
                return ResourceManager.GetString("show_details_for_the_activity", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show details for this course.
        /// </summary>
        public static string show_details_for_this_course {
            get {
                return ResourceManager.GetString("show_details_for_this_course", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show everywhere.
        /// </summary>
        public static string show_everywhere {
            get {
                return ResourceManager.GetString("show_everywhere", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show exceptions.
        /// </summary>
        public static string show_exceptions {
            get {
                return ResourceManager.GetString("show_exceptions", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show info &gt;&gt;.
        /// </summary>
        public static string show_info__ {
            get {
                return ResourceManager.GetString("show_info>>", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show internally.
        /// </summary>
        public static string show_internally {
            get {
                return ResourceManager.GetString("show_internally", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show IT-rule (already accepted).
        /// </summary>
        public static string show_it_rule_already_accepted {
            get {
                return ResourceManager.GetString("show_it_rule_already_accepted", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show list.
        /// </summary>
        public static string show_list {
            get {
                return ResourceManager.GetString("show_list", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show missing numbers.
        /// </summary>
        public static string show_missing_numbers {
            get {
                return ResourceManager.GetString("show_missing_numbers", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show missing registrations.
        /// </summary>
        public static string show_missing_registrations {
            get {
                return ResourceManager.GetString("show_missing_registrations", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show monitored students and change the setup of the monitoring pattern.
        /// </summary>
        public static string show_monitored_students_and_change_the_setup_of_the_monitoring {
            get {
                return ResourceManager.GetString("show_monitored_students_and_change_the_setup_of_the_monitoring", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show note for the whole day.
        /// </summary>
        public static string show_note_for_the_whole_day {
            get {
                return ResourceManager.GetString("show_note_for_the_whole_day", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show on screen.
        /// </summary>
        public static string show_on_screen {
            get {
                return ResourceManager.GetString("show_on_screen", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show only absence registered for the students current semester.
        /// </summary>
        public static string show_only_absence_registered_for_the_students_current_semester {
            get {
                return ResourceManager.GetString("show_only_absence_registered_for_the_students_current_semester", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show only active students.
        /// </summary>
        public static string show_only_active_students {
            get {
                return ResourceManager.GetString("show_only_active_students", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show only current semester.
        /// </summary>
        public static string show_only_current_semester {
            get {
                return ResourceManager.GetString("show_only_current_semester", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show overlay.
        /// </summary>
        public static string show_overlay {
            get {
                return ResourceManager.GetString("show_overlay", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show percentages calculated for current semester since.
        /// </summary>
        public static string show_percentages_calculated_for_current_semester {
            get {
                return ResourceManager.GetString("show_percentages_calculated_for_current_semester", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show percentages for current education.
        /// </summary>
        public static string show_percentages_for_current_education {
            get {
                return ResourceManager.GetString("show_percentages_for_current_education", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show percentages for current schoolperiod.
        /// </summary>
        public static string show_percentages_for_current_schoolperiod {
            get {
                return ResourceManager.GetString("show_percentages_for_current_schoolperiod", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show Picture.
        /// </summary>
        public static string show_picture {
            get {
                return ResourceManager.GetString("show_picture", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show Pictures.
        /// </summary>
        public static string show_pictures {
            get {
                return ResourceManager.GetString("show_pictures", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show pictures awaiting approval.
        /// </summary>
        public static string show_pictures_awaiting_approval {
            get {
                return ResourceManager.GetString("show_pictures_awaiting_approval", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show Rejected Pictures.
        /// </summary>
        public static string show_rejected_pictures {
            get {
                return ResourceManager.GetString("show_rejected_pictures", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show results for.
        /// </summary>
        public static string show_results_for {
            get {
                return ResourceManager.GetString("show_results_for", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show statistics for this student.
        /// </summary>
        public static string show_statistics_for_this_student {
            get {
                return ResourceManager.GetString("show_statistics_for_this_student", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show the selected template on screen.
        /// </summary>
        public static string show_the_selected_template_on_screen {
            get {
                return ResourceManager.GetString("show_the_selected_template_on_screen", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show this date.
        /// </summary>
        public static string show_this_date {
            get {
                return ResourceManager.GetString("show_this_date", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for course.
        /// </summary>
        public static string show_timetable_for_course {
            get {
                return ResourceManager.GetString("show_timetable_for_course", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for room.
        /// </summary>
        public static string show_timetable_for_room {
            get {
                return ResourceManager.GetString("show_timetable_for_room", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for teacher.
        /// </summary>
        public static string show_timetable_for_teacher {
            get {
                return ResourceManager.GetString("show_timetable_for_teacher", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for this course.
        /// </summary>
        public static string show_timetable_for_this_course {
            get {
                return ResourceManager.GetString("show_timetable_for_this_course", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for this room.
        /// </summary>
        public static string show_timetable_for_this_room {
            get {
                return ResourceManager.GetString("show_timetable_for_this_room", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show timetable for this teacher.
        /// </summary>
        public static string show_timetable_for_this_teacher {
            get {
                return ResourceManager.GetString("show_timetable_for_this_teacher", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show total percentages calculated for all data.
        /// </summary>
        public static string show_total_percentages_calculated_for_all_data {
            get {
                return ResourceManager.GetString("show_total_percentages_calculated_for_all_data", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show total percentages for everything.
        /// </summary>
        public static string show_total_percentages_for_everything {
            get {
                return ResourceManager.GetString("show_total_percentages_for_everything", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Show / Edit My Info.
        /// </summary>
        public static string showedit_my_info {
            get {
                return ResourceManager.GetString("showedit_my_info", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Showing.
        /// </summary>
        public static string showing {
            get {
                return ResourceManager.GetString("showing", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Showing all blocks for selected activity.
        /// </summary>
        public static string showing_all_blocks_for_selected_activity {
            get {
                return ResourceManager.GetString("showing_all_blocks_for_selected_activity", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Showing savings for the past 12 months.
        /// </summary>
        public static string showing_savings_for_the_past_12_months {
            get {
                return ResourceManager.GetString("showing_savings_for_the_past_12_months", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Showing timetable for.
        /// </summary>
        public static string showing_timetable_for {
            get {
                return ResourceManager.GetString("showing_timetable_for", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows all absence for students for the selected activity. Please note that absence from other activities is also included, click on a student for details..
        /// </summary>
        public static string shows_all_absence_for_students_for_the_selected_activity_please_note_that_absence_from_other_activities_is_also_included_click_on_a_student_for_details {
            get {
                return ResourceManager.GetString("shows_all_absence_for_students_for_the_selected_activity_please_note_that_absen" +
                        "ce_from_other_activities_is_also_included_click_on_a_student_for_details", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows all absence per course registered on the selected activity.
        /// </summary>
        public static string shows_all_absence_per_course_registered_on_the_selected_activity {
            get {
                return ResourceManager.GetString("shows_all_absence_per_course_registered_on_the_selected_activity", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows all absence per course summed up for all activities.
        /// </summary>
        public static string shows_all_absence_per_course_summed_up_for_all_activities {
            get {
                return ResourceManager.GetString("shows_all_absence_per_course_summed_up_for_all_activities", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows all activities which you are currently scheduled to teach. Click the course name to show absence details..
        /// </summary>
        public static string shows_all_activities_which_you_are_currently_scheduled_to_teach_click_the_course_name_to_show_absence_details {
            get {
                return ResourceManager.GetString("shows_all_activities_which_you_are_currently_scheduled_to_teach_click_the_course" +
                        "_name_to_show_absence_details", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows distribution of absence per lesson. The timetable can be used for detecting absence patterns..
        /// </summary>
        public static string shows_distribution_of_absence_per_lesson_the_timetable_can_be_used_for_detecting_absence_patterns {
            get {
                return ResourceManager.GetString("shows_distribution_of_absence_per_lesson_the_timetable_can_be_used_for_detecting" +
                        "_absence_patterns", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Shows percentages calculated for current education.
        /// </summary>
        public static string shows_percentages_calculated_for_current_education {
            get {
                return ResourceManager.GetString("shows_percentages_calculated_for_current_education", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sick absence for employees.
        /// </summary>
        public static string sick_absence_for_employees {
            get {
                return ResourceManager.GetString("sick_absence_for_employees", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sick child.
        /// </summary>
        public static string sick_child {
            get {
                return ResourceManager.GetString("sick_child", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sick leave by SMS.
        /// </summary>
        public static string sick_leave_by_sms {
            get {
                return ResourceManager.GetString("sick_leave_by_sms", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Single news.
        /// </summary>
        public static string single_news {
            get {
                return ResourceManager.GetString("single_news", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Skip.
        /// </summary>
        public static string skip {
            get {
                return ResourceManager.GetString("skip", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS.
        /// </summary>
        public static string sms {
            get {
                return ResourceManager.GetString("sms", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Alert.
        /// </summary>
        public static string sms_alert {
            get {
                return ResourceManager.GetString("sms_alert", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Grades.
        /// </summary>
        public static string sms_grades {
            get {
                return ResourceManager.GetString("sms_grades", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS ID.
        /// </summary>
        public static string sms_id {
            get {
                return ResourceManager.GetString("sms_id", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Info.
        /// </summary>
        public static string sms_info {
            get {
                return ResourceManager.GetString("sms_info", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Log.
        /// </summary>
        public static string sms_log {
            get {
                return ResourceManager.GetString("sms_log", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages hasve been added to the queue, check the sms log for updates..
        /// </summary>
        public static string sms_messages_hashave_been_added_to_queue_check_the_sms_log_ {
            get {
                return ResourceManager.GetString("sms_messages_hashave_been_added_to_queue_check_the_sms_log_", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages have not been sent within the past 48 hours.
        /// </summary>
        public static string sms_messages_have_not_been_sent_within_the_past_48_hours {
            get {
                return ResourceManager.GetString("sms_messages_have_not_been_sent_within_the_past_48_hours", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages in total.
        /// </summary>
        public static string sms_messages_in_total {
            get {
                return ResourceManager.GetString("sms_messages_in_total", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages queued, check the log for status..
        /// </summary>
        public static string sms_messages_queued_check_the_log_for_status_ {
            get {
                return ResourceManager.GetString("sms_messages_queued_check_the_log_for_status_", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages sent.
        /// </summary>
        public static string sms_messages_sent {
            get {
                return ResourceManager.GetString("sms_messages_sent", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages sent within the past.
        /// </summary>
        public static string sms_messages_sent_within_the_past {
            get {
                return ResourceManager.GetString("sms_messages_sent_within_the_past", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages sent within the past 48 hours.
        /// </summary>
        public static string sms_messages_sent_within_the_past_48_hours {
            get {
                return ResourceManager.GetString("sms_messages_sent_within_the_past_48_hours", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages within the past.
        /// </summary>
        public static string sms_messages_within_the_past {
            get {
                return ResourceManager.GetString("sms_messages_within_the_past", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS messages within the past 48 hours.
        /// </summary>
        public static string sms_messages_within_the_past_48_hours {
            get {
                return ResourceManager.GetString("sms_messages_within_the_past_48_hours", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS News.
        /// </summary>
        public static string sms_news {
            get {
                return ResourceManager.GetString("sms_news", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Overview of reports sent by SMS.
        /// </summary>
        public static string sms_report_overview_header {
            get {
                return ResourceManager.GetString("sms_report_overview_header", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to This page shows an overview of reports that your students have requested being sent by SMS and their replies..
        /// </summary>
        public static string sms_report_overview_page_description {
            get {
                return ResourceManager.GetString("sms_report_overview_page_description", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Click on a student to see its SMS history.
        /// </summary>
        public static string sms_report_overview_text {
            get {
                return ResourceManager.GetString("sms_report_overview_text", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Subscription.
        /// </summary>
        public static string sms_subscription {
            get {
                return ResourceManager.GetString("sms_subscription", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Timetable.
        /// </summary>
        public static string sms_timetable {
            get {
                return ResourceManager.GetString("sms_timetable", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Warning.
        /// </summary>
        public static string sms_warning {
            get {
                return ResourceManager.GetString("sms_warning", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SMS Warning Overview.
        /// </summary>
        public static string sms_warning_overview {
            get {
                return ResourceManager.GetString("sms_warning_overview", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Some fields require text.
        /// </summary>
        public static string some_fields_require_text {
            get {
                return ResourceManager.GetString("some_fields_require_text", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Specify a title which will be the display name of the news.
        /// </summary>
        public static string specify_a_title_which_will_be_the_display_name_of_the_news {
            get {
                return ResourceManager.GetString("specify_a_title_which_will_be_the_display_name_of_the_news", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to SSN.
        /// </summary>
        public static string ssn {
            get {
                return ResourceManager.GetString("ssn", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Start.
        /// </summary>
        public static string start {
            get {
                return ResourceManager.GetString("start", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Start date.
        /// </summary>
        public static string start_date {
            get {
                return ResourceManager.GetString("start_date", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Start date is after end date.
        /// </summary>
        public static string start_date_is_after_end_date {
            get {
                return ResourceManager.GetString("start_date_is_after_end_date", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Start date is invalid.
        /// </summary>
        public static string start_date_is_invalid {
            get {
                return ResourceManager.GetString("start_date_is_invalid", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Start search.
        /// </summary>
        public static string start_search {
            get {
                return ResourceManager.GetString("start_search", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Posted.
        /// </summary>
        public static string startdate {
            get {
                return ResourceManager.GetString("startdate", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The startdate needs to be before enddate. Please choose new dates and try again..
        /// </summary>
        public static string startdate_needs_to_be_before_enddate_choose_new_dates_and_try_again {
            get {
                return ResourceManager.GetString("startdate_needs_to_be_before_enddate_choose_new_dates_and_try_again", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Statistics about employee absence.
        /// </summary>
        public static string statistics_about_employee_absence {
            get {
                return ResourceManager.GetString("statistics_about_employee_absence", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Statistics for absence.
        /// </summary>
        public static string statistics_for_absence {
            get {
                return ResourceManager.GetString("statistics_for_absence", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Status.
        /// </summary>
        public static string status {
            get {
                return ResourceManager.GetString("status", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Status for change.
        /// </summary>
        public static string status_for_change {
            get {
                return ResourceManager.GetString("status_for_change", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Stopped.
        /// </summary>
        public static string stopped {
            get {
                return ResourceManager.GetString("stopped", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to stopped student.
        /// </summary>
        public static string stopped_student {
            get {
                return ResourceManager.GetString("stopped_student", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Student.
        /// </summary>
        public static string student {
            get {
                return ResourceManager.GetString("student", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Student count for today.
        /// </summary>
        public static string student_count_for_today {
            get {
                return ResourceManager.GetString("student_count_for_today", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Student Pictures.
        /// </summary>
        public static string student_pictures {
            get {
                return ResourceManager.GetString("student_pictures", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Student welcome text&apos; must be specified in the configurator.
        /// </summary>
        public static string student_welcome_text__must_be_specified_in_the_configurator {
            get {
                return ResourceManager.GetString("student_welcome_text__must_be_specified_in_the_configurator", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students.
        /// </summary>
        public static string students {
            get {
                return ResourceManager.GetString("students", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students absence for the activity.
        /// </summary>
        public static string students_absence_for_the_activity {
            get {
                return ResourceManager.GetString("students_absence_for_the_activity", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students absence on.
        /// </summary>
        public static string students_absence_on {
            get {
                return ResourceManager.GetString("students_absence_on", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students for whom.
        /// </summary>
        public static string students_for_whom {
            get {
                return ResourceManager.GetString("students_for_whom", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students for whom you are contact teacher.
        /// </summary>
        public static string students_for_whom_you_are_contact_teacher {
            get {
                return ResourceManager.GetString("students_for_whom_you_are_contact_teacher", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students on activity.
        /// </summary>
        public static string students_on_activity {
            get {
                return ResourceManager.GetString("students_on_activity", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students on this activity.
        /// </summary>
        public static string students_on_this_course {
            get {
                return ResourceManager.GetString("students_on_this_course", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students that you are monitoring.
        /// </summary>
        public static string students_that_you_are_monitoring {
            get {
                return ResourceManager.GetString("students_that_you_are_monitoring", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students that you have teached.
        /// </summary>
        public static string students_that_you_have_teached {
            get {
                return ResourceManager.GetString("students_that_you_have_teached", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Students that you have teached the last.
        /// </summary>
        public static string students_that_you_have_teached_the_last {
            get {
                return ResourceManager.GetString("students_that_you_have_teached_the_last", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Style &amp; Design.
        /// </summary>
        public static string style_and_design {
            get {
                return ResourceManager.GetString("style_and_design", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Style Sheet.
        /// </summary>
        public static string style_sheet {
            get {
                return ResourceManager.GetString("style_sheet", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Styles.
        /// </summary>
        public static string styles {
            get {
                return ResourceManager.GetString("styles", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Subject.
        /// </summary>
        public static string subject {
            get {
                return ResourceManager.GetString("subject", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Submitted to queue.
        /// </summary>
        public static string submitted_to_queue {
            get {
                return ResourceManager.GetString("submitted_to_queue", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Subscribe to receive an SMS when changes occur in todays timetable.
        /// </summary>
        public static string subscribe_to_receive_an_sms_when_changes_occur_in_todays_timetable {
            get {
                return ResourceManager.GetString("subscribe_to_receive_an_sms_when_changes_occur_in_todays_timetable", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Subscribe to receive general news from the school.
        /// </summary>
        public static string subscribe_to_receive_general_news_from_the_school {
            get {
                return ResourceManager.GetString("subscribe_to_receive_general_news_from_the_school", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Subscribe to receive recently released grades.
        /// </summary>
        public static string subscribe_to_receive_recently_released_grades {
            get {
                return ResourceManager.GetString("subscribe_to_receive_recently_released_grades", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Subscribe to this service if you want to receive an SMS containing the lessons for today {0} hours before the first lesson starts. Please note that there is no guarantee for delivery of SMS messages and that the service is intended as a supplement to the existing services..
        /// </summary>
        public static string subscribe_to_this_service_if_you_want_to_receive_an_sms_containing_the_lessons_for_today_x_hours_before_the_first_lesson_starts_please_note_that_there_is_no_guarantee_for_delivery_of_sms_messages_and_that_the_service_is_intended_as_a_supplement_to_the_e {
            get {
                return ResourceManager.GetString("subscribe_to_this_service_if_you_want_to_receive_an_sms_containing_the_lessons_f" +
                        "or_today_x_hours_before_the_first_lesson_starts_please_note_that_there_is_no_gu" +
                        "arantee_for_delivery_of_sms_messages_and_that_the_service_is_intended_as_a_suppl" +
                        "ement_to_the_e", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sum of attendance.
        /// </summary>
        public static string sum_of_attendance {
            get {
                return ResourceManager.GetString("sum_of_attendance", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Summary of all your registered grades. If the specified grades are incorrect, please contact the student administration..
        /// </summary>
        public static string summary_of_all_your_registered_grades_if_the_specified_grades_are_incorrect_please_contact_the_student_administration {
            get {
                return ResourceManager.GetString("summary_of_all_your_registered_grades_if_the_specified_grades_are_incorrect_plea" +
                        "se_contact_the_student_administration", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Sunday.
        /// </summary>
        public static string sunday {
            get {
                return ResourceManager.GetString("sunday", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Support info.
        /// </summary>
        public static string support_info {
            get {
                return ResourceManager.GetString("support_info", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Take a picture before saving!.
        /// </summary>
        public static string take_a_picture_before_saving {
            get {
                return ResourceManager.GetString("take_a_picture_before_saving", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Take new picture.
        /// </summary>
        public static string take_new_picture {
            get {
                return ResourceManager.GetString("take_new_picture", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Take picture.
        /// </summary>
        public static string take_picture {
            get {
                return ResourceManager.GetString("take_picture", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Teacher count for today.
        /// </summary>
        public static string teacher_count_for_today {
            get {
                return ResourceManager.GetString("teacher_count_for_today", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Teacher statistics.
        /// </summary>
        public static string teacher_statistics {
            get {
                return ResourceManager.GetString("teacher_statistics", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Teachers.
        /// </summary>
        public static string teachers {
            get {
                return ResourceManager.GetString("teachers", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Template.
        /// </summary>
        public static string template {
            get {
                return ResourceManager.GetString("template", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Temporary.
        /// </summary>
        public static string temporary {
            get {
                return ResourceManager.GetString("temporary", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Tendency for the students attendance.
        /// </summary>
        public static string tendency_for_the_students_attendance {
            get {
                return ResourceManager.GetString("tendency_for_the_students_attendance", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Terminal.
        /// </summary>
        public static string terminal {
            get {
                return ResourceManager.GetString("terminal", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Test.
        /// </summary>
        public static string test {
            get {
                return ResourceManager.GetString("test", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to Text.
        /// </summary>
        public static string text {
            get {
                return ResourceManager.GetString("text", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The control panel allows you to change your settings..
        /// </summary>
        public static string the_control_panel_allows_you_to_change_your_settings {
            get {
                return ResourceManager.GetString("the_control_panel_allows_you_to_change_your_settings", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The courses you have enrolled into are shown here. If you think this information is wrong, please contact the student administration..
        /// </summary>
        public static string the_courses_you_have_enrolled_into_are_shown {
            get {
                return ResourceManager.GetString("the_courses_you_have_enrolled_into_are_shown", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The email address entered is not valid..
        /// </summary>
        public static string the_email_address_entered_is_not_valid {
            get {
                return ResourceManager.GetString("the_email_address_entered_is_not_valid", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The email entered is not a valid email address.
        /// </summary>
        public static string the_email_entered_is_not_a_valid_email_address {
            get {
                return ResourceManager.GetString("the_email_entered_is_not_a_valid_email_address", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The end date of the news must be a future date.
        /// </summary>
        public static string the_end_date_of_the_news_must_be_a_future_date {
            get {
                return ResourceManager.GetString("the_end_date_of_the_news_must_be_a_future_date", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The entered date is invalid..
        /// </summary>
        public static string the_entered_date_is_invalid {
            get {
                return ResourceManager.GetString("the_entered_date_is_invalid", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The file needs to be in the following format.
        /// </summary>
        public static string the_file_needs_to_be_in_the_following_format {
            get {
                return ResourceManager.GetString("the_file_needs_to_be_in_the_following_format", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The group folder will be placed here..
        /// </summary>
        public static string the_group_folder_will_be_placed_here {
            get {
                return ResourceManager.GetString("the_group_folder_will_be_placed_here", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The merge letter will be printed on the selected printer..
        /// </summary>
        public static string the_merge_letter_will_be_printed_on_the_selected_printer {
            get {
                return ResourceManager.GetString("the_merge_letter_will_be_printed_on_the_selected_printer", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The merge letter will be sent to the selected users..
        /// </summary>
        public static string the_merge_letter_will_be_sent_to_the_selected_users {
            get {
                return ResourceManager.GetString("the_merge_letter_will_be_sent_to_the_selected_users", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The merge letter will be sent to the user currently logged on..
        /// </summary>
        public static string the_merge_letter_will_be_sent_to_the_user_currently_logged_on {
            get {
                return ResourceManager.GetString("the_merge_letter_will_be_sent_to_the_user_currently_logged_on", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The message settings are invalid..
        /// </summary>
        public static string the_message_settings_are_invalid {
            get {
                return ResourceManager.GetString("the_message_settings_are_invalid", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The mobile number cannot be deleted. If you wish to do so, please contact the student administration..
        /// </summary>
        public static string the_mobile_number_cannot_be_deleted_if_you_wish_to_do_so_please_contact_the_student_administration {
            get {
                return ResourceManager.GetString("the_mobile_number_cannot_be_deleted_if_you_wish_to_do_so_please_contact_the_stude" +
                        "nt_administration", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The mobile number must be between 7 and 20 digits..
        /// </summary>
        public static string the_mobile_number_must_be_between_7_and_20_digits {
            get {
                return ResourceManager.GetString("the_mobile_number_must_be_between_7_and_20_digits", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The mobile number must have.
        /// </summary>
        public static string the_mobile_number_must_have {
            get {
                return ResourceManager.GetString("the_mobile_number_must_have", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The mobile number must have between.
        /// </summary>
        public static string the_mobile_number_must_have_between {
            get {
                return ResourceManager.GetString("the_mobile_number_must_have_between", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The new password does not meet the complexity standards issued by the domain. Please consult your your system administrator for knowing what the current standards are..
        /// </summary>
        public static string the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain {
            get {
                return ResourceManager.GetString("the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The new password must be different from the old one.
        /// </summary>
        public static string the_new_password_must_be_different_from_the_old_one {
            get {
                return ResourceManager.GetString("the_new_password_must_be_different_from_the_old_one", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The news has been deleted..
        /// </summary>
        public static string the_news_has_been_deleted {
            get {
                return ResourceManager.GetString("the_news_has_been_deleted", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The number entered is not allowed.
        /// </summary>
        public static string the_number_entered_is_not_allowed {
            get {
                return ResourceManager.GetString("the_number_entered_is_not_allowed", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The password entered are not identical..
        /// </summary>
        public static string the_password_entered_are_not_identical {
            get {
                return ResourceManager.GetString("the_password_entered_are_not_identical", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The schools teachers.
        /// </summary>
        public static string the_schools_teachers {
            get {
                return ResourceManager.GetString("the_schools_teachers", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The selected link has been deleted..
        /// </summary>
        public static string the_selected_link_has_been_deleted {
            get {
                return ResourceManager.GetString("the_selected_link_has_been_deleted", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The selected name already exists in the database, please select a different name..
        /// </summary>
        public static string the_selected_name_already_exists_in_the_database_please_select_a_different_name {
            get {
                return ResourceManager.GetString("the_selected_name_already_exists_in_the_database_please_select_a_different_name", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The selected user has opted out of receiving SMS messages..
        /// </summary>
        public static string the_selected_user_has_opted_out_of_receiving_sms_messages {
            get {
                return ResourceManager.GetString("the_selected_user_has_opted_out_of_receiving_sms_messages", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The selected users password will be reset..
        /// </summary>
        public static string the_selected_users_password_will_be_reset {
            get {
                return ResourceManager.GetString("the_selected_users_password_will_be_reset", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The selected users passwords will be reset..
        /// </summary>
        public static string the_selected_users_passwords_will_be_reset {
            get {
                return ResourceManager.GetString("the_selected_users_passwords_will_be_reset", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The statistics show registrations until and including.
        /// </summary>
        public static string the_statistics_show_registrations_until_and_including {
            get {
                return ResourceManager.GetString("the_statistics_show_registrations_until_and_including", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The student is currently not active on any activities..
        /// </summary>
        public static string the_student_is_currently_not_active_on_any_activities {
            get {
                return ResourceManager.GetString("the_student_is_currently_not_active_on_any_activities", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The student is not longer active..
        /// </summary>
        public static string the_student_is_not_longer_active {
            get {
                return ResourceManager.GetString("the_student_is_not_longer_active", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The students cellphone number.
        /// </summary>
        public static string the_students_cellphone_number {
            get {
                return ResourceManager.GetString("the_students_cellphone_number", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The students grades.
        /// </summary>
        public static string the_students_grades {
            get {
                return ResourceManager.GetString("the_students_grades", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The students homephone number.
        /// </summary>
        public static string the_students_homephone_number {
            get {
                return ResourceManager.GetString("the_students_homephone_number", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The students private email.
        /// </summary>
        public static string the_students_private_email {
            get {
                return ResourceManager.GetString("the_students_private_email", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The students ssn number.
        /// </summary>
        public static string the_students_ssn_number {
            get {
                return ResourceManager.GetString("the_students_ssn_number", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The system was unable to recognise you and log you on automatically. This could be due to you not being on the school domain or an installed firewall..
        /// </summary>
        public static string the_system_was_unable_to_recognise_you_and_log_you_on_automatically_this_could_be_due_to_you_not_being_on_the_school_domain_or_an_installed_firewall {
            get {
                return ResourceManager.GetString("the_system_was_unable_to_recognise_you_and_log_you_on_automatically_this_could_b" +
                        "e_due_to_you_not_being_on_the_school_domain_or_an_installed_firewall", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user.
        /// </summary>
        public static string the_user {
            get {
                return ResourceManager.GetString("the_user", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user has already been checked in!.
        /// </summary>
        public static string the_user_has_already_been_checked_in {
            get {
                return ResourceManager.GetString("the_user_has_already_been_checked_in", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user has already been checked in today, so you can only check the user out.
        /// </summary>
        public static string the_user_has_already_been_checked_in_today_so_you_can_only_check_the_user_out {
            get {
                return ResourceManager.GetString("the_user_has_already_been_checked_in_today_so_you_can_only_check_the_user_out", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user has been disabled. Below you can see the reason and who activated the block..
        /// </summary>
        public static string the_user_has_been_disabled_below_you_can_see_the_reason_and_who_activated_the_block {
            get {
                return ResourceManager.GetString("the_user_has_been_disabled_below_you_can_see_the_reason_and_who_activated_the_bl" +
                        "ock", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user has been edited.
        /// </summary>
        public static string the_user_has_been_edited {
            get {
                return ResourceManager.GetString("the_user_has_been_edited", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The user was created ....
        /// </summary>
        public static string the_user_was_created {
            get {
                return ResourceManager.GetString("the_user_was_created", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The users are ready and they can log in..
        /// </summary>
        public static string the_users_are_ready_and_they_can_log_in {
            get {
                return ResourceManager.GetString("the_users_are_ready_and_they_can_log_in", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The users has been edited.
        /// </summary>
        public static string the_users_has_been_edited {
            get {
                return ResourceManager.GetString("the_users_has_been_edited", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The users have now been created ...
        /// </summary>
        public static string the_users_have_now_been_created {
            get {
                return ResourceManager.GetString("the_users_have_now_been_created", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The users password is now.
        /// </summary>
        public static string the_users_password_is_now {
            get {
                return ResourceManager.GetString("the_users_password_is_now", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to The users passwords has been reset.
        /// </summary>
        public static string the_users_passwords_has_been_reset {
            get {
                return ResourceManager.GetString("the_users_passwords_has_been_reset", resourceCulture);
            }
        }
        /// <summary>
        ///  Looks up a localized string similar to then click here. 
        /// </summary>
        public static string then_click_here {
            get {
                return ResourceManager.GetString("then_click_here", resourceCulture);
            }
        }
    }
}
