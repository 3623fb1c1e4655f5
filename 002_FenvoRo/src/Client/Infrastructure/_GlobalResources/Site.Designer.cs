namespace FenvoRo.App_GlobalResources {
    
    
    /// <summary>
    ///   En klasse med strengt type til lookups af lokaliserede strenge osv.
    /// </summary>
    // Denne klasse blev automatisk genereret af klassen StronglyTypedResourceBuilder
    // med et værktøj ligesom ResGen eller Visual Studio.
    // Hvis du vil tilføje eller fjerne et medlem, skal du redigere din .ResX-fil og derefter køre ResGen
    // med indstillingen /str eller genbygge dit VS-projekt.
    public partial class Site {
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Link setting added.
        /// </summary>
        public static string link_collection_link_setting_added_header {
            get {
                return ResourceManager.GetString("link_collection_link_setting_added_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Successfully added the link settings.
        /// </summary>
        public static string link_collection_link_setting_added_text {
            get {
                return ResourceManager.GetString("link_collection_link_setting_added_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Settings Deleted.
        /// </summary>
        public static string link_collection_link_setting_deleted_header {
            get {
                return ResourceManager.GetString("link_collection_link_setting_deleted_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Successfully deleted the link setting with the URL: {0}.
        /// </summary>
        public static string link_collection_link_setting_deleted_text {
            get {
                return ResourceManager.GetString("link_collection_link_setting_deleted_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Removed link setting.
        /// </summary>
        public static string link_collection_link_setting_removed_header {
            get {
                return ResourceManager.GetString("link_collection_link_setting_removed_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Successfully Removed link setting with the following URL: {0}.
        /// </summary>
        public static string link_collection_link_setting_removed_text {
            get {
                return ResourceManager.GetString("link_collection_link_setting_removed_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Link setting save.
        /// </summary>
        public static string link_collection_link_setting_saved_header {
            get {
                return ResourceManager.GetString("link_collection_link_setting_saved_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Successfully saved the link settings.
        /// </summary>
        public static string link_collection_link_setting_saved_text {
            get {
                return ResourceManager.GetString("link_collection_link_setting_saved_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Link text.
        /// </summary>
        public static string link_collection_link_text_label {
            get {
                return ResourceManager.GetString("link_collection_link_text_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Missing Input.
        /// </summary>
        public static string link_collection_missing_input_header {
            get {
                return ResourceManager.GetString("link_collection_missing_input_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner You need to enter a text and select module..
        /// </summary>
        public static string link_collection_missing_input_text {
            get {
                return ResourceManager.GetString("link_collection_missing_input_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Module.
        /// </summary>
        public static string link_collection_module_header {
            get {
                return ResourceManager.GetString("link_collection_module_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner More than one link.
        /// </summary>
        public static string link_collection_more_than_one_link_header {
            get {
                return ResourceManager.GetString("link_collection_more_than_one_link_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner There is more than one link that matches your request!
        ///Please be more specific..
        /// </summary>
        public static string link_collection_more_than_one_link_text {
            get {
                return ResourceManager.GetString("link_collection_more_than_one_link_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner None to select.
        /// </summary>
        public static string link_collection_no_button_found {
            get {
                return ResourceManager.GetString("link_collection_no_button_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No buttons found.
        /// </summary>
        public static string link_collection_no_button_found_header {
            get {
                return ResourceManager.GetString("link_collection_no_button_found_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No buttons found to connect link to..
        /// </summary>
        public static string link_collection_no_button_found_text {
            get {
                return ResourceManager.GetString("link_collection_no_button_found_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No links found ....
        /// </summary>
        public static string link_collection_no_links_found {
            get {
                return ResourceManager.GetString("link_collection_no_links_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner None selected.
        /// </summary>
        public static string link_collection_none_selected {
            get {
                return ResourceManager.GetString("link_collection_none_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner None Selected.
        /// </summary>
        public static string link_collection_none_selected_header {
            get {
                return ResourceManager.GetString("link_collection_none_selected_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner None was selected, please consider creating a new link under &apos;Link Settings&apos;..
        /// </summary>
        public static string link_collection_none_selected_text {
            get {
                return ResourceManager.GetString("link_collection_none_selected_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Refine the search area....
        /// </summary>
        public static string link_collection_refine_search_area {
            get {
                return ResourceManager.GetString("link_collection_refine_search_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Reset links buttons to default..
        /// </summary>
        public static string link_collection_reset_urls_tooltip {
            get {
                return ResourceManager.GetString("link_collection_reset_urls_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Save.
        /// </summary>
        public static string link_collection_save_button {
            get {
                return ResourceManager.GetString("link_collection_save_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Select from list.
        /// </summary>
        public static string link_collection_select_from_list {
            get {
                return ResourceManager.GetString("link_collection_select_from_list", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Text description.
        /// </summary>
        public static string link_collection_text_description_label {
            get {
                return ResourceManager.GetString("link_collection_text_description_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner To begin search input to search for ....
        /// </summary>
        public static string link_collection_to_begin_search {
            get {
                return ResourceManager.GetString("link_collection_to_begin_search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Upload file.
        /// </summary>
        public static string link_collection_upload_file_button {
            get {
                return ResourceManager.GetString("link_collection_upload_file_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner URL.
        /// </summary>
        public static string link_collection_url_label {
            get {
                return ResourceManager.GetString("link_collection_url_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Use this module to add ....
        /// </summary>
        public static string link_collection_welcome_text {
            get {
                return ResourceManager.GetString("link_collection_welcome_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Link deleted.
        /// </summary>
        public static string link_deleted {
            get {
                return ResourceManager.GetString("link_deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner List.
        /// </summary>
        public static string list {
            get {
                return ResourceManager.GetString("list", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner List of all messages sent within the selected period.
        /// </summary>
        public static string list_of_all_sms_messages_sent {
            get {
                return ResourceManager.GetString("list_of_all_sms_messages_sent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner List participants.
        /// </summary>
        public static string list_of_participants {
            get {
                return ResourceManager.GetString("list_of_participants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner List of participants for the following lesson.
        /// </summary>
        public static string list_of_participants_for_the_following_lessons {
            get {
                return ResourceManager.GetString("list_of_participants_for_the_following_lessons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner List of all sent messages sent within the selected period.
        /// </summary>
        public static string list_of_sent_sms_messages {
            get {
                return ResourceManager.GetString("list_of_sent_sms_messages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Loading....
        /// </summary>
        public static string loading {
            get {
                return ResourceManager.GetString("loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Lock user.
        /// </summary>
        public static string lock_user {
            get {
                return ResourceManager.GetString("lock_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Log in.
        /// </summary>
        public static string log_in {
            get {
                return ResourceManager.GetString("log_in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Login to ....
        /// </summary>
        public static string log_in_to_ums {
            get {
                return ResourceManager.GetString("log_in_to_ums", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Log on to access your features.
        /// </summary>
        public static string log_on_to_access_your_features {
            get {
                return ResourceManager.GetString("log_on_to_access_your_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Log out.
        /// </summary>
        public static string log_out {
            get {
                return ResourceManager.GetString("log_out", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Log out of UMS.
        /// </summary>
        public static string log_out_from_ums {
            get {
                return ResourceManager.GetString("log_out_from_ums", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Forms (brugernavn og password)....
        /// </summary>
        public static string login_options_auth_forms {
            get {
                return ResourceManager.GetString("login_options_auth_forms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Windows (med din Iskolen-cookie).
        /// </summary>
        public static string login_options_auth_windows {
            get {
                return ResourceManager.GetString("login_options_auth_windows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Could not save the login settings - please try again!.
        /// </summary>
        public static string login_options_not_saved_try_again {
            get {
                return ResourceManager.GetString("login_options_not_saved_try_again", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Saved the login settings - remember to perform an iisreset on the web-server  to activate the changes!.
        /// </summary>
        public static string login_options_saved_run_iisreset {
            get {
                return ResourceManager.GetString("login_options_saved_run_iisreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Logging out is not supported in your browser! To prevent unauthorised access you must close the browser completely ..
        /// </summary>
        public static string logout_is_not_supported_in_your_browser_soto_prevent_unauthorised_access_you_must_close_the_browser_completely {
            get {
                return ResourceManager.GetString("logout_is_not_supported_in_your_browser_soto_prevent_unauthorised_access_you_must_cl" +
                        "ose_the_browser_completely", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Low.
        /// </summary>
        public static string low {
            get {
                return ResourceManager.GetString("low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Maintain news in the schools app for ....
        /// </summary>
        public static string maintain_the_schools_app_news {
            get {
                return ResourceManager.GetString("maintain_the_schools_app_news", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage absence.
        /// </summary>
        public static string manage_absence {
            get {
                return ResourceManager.GetString("manage_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage consent control ..
        /// </summary>
        public static string manage_consent {
            get {
                return ResourceManager.GetString("manage_consent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage departments.
        /// </summary>
        public static string manage_departments {
            get {
                return ResourceManager.GetString("manage_departments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage mails.
        /// </summary>
        public static string manage_emails {
            get {
                return ResourceManager.GetString("manage_emails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage group folders and members.
        /// </summary>
        public static string manage_group_folders_and_members {
            get {
                return ResourceManager.GetString("manage_group_folders_and_members", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage keywords  ....
        /// </summary>
        public static string manage_keywords {
            get {
                return ResourceManager.GetString("manage_keywords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage the news for SMS - ....
        /// </summary>
        public static string manage_news_for_sms {
            get {
                return ResourceManager.GetString("manage_news_for_sms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage recipients.
        /// </summary>
        public static string manage_recipients {
            get {
                return ResourceManager.GetString("manage_recipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manage the schools app of type &quot;Apple&quot; ....
        /// </summary>
        public static string manage_your_apple_school {
            get {
                return ResourceManager.GetString("manage_your_apple_school", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Managed.
        /// </summary>
        public static string managed {
            get {
                return ResourceManager.GetString("managed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Management of Absence System.
        /// </summary>
        public static string management_of_absence_system {
            get {
                return ResourceManager.GetString("management_of_absence_system", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Management of PaperCut.
        /// </summary>
        public static string management_of_papercut {
            get {
                return ResourceManager.GetString("management_of_papercut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Managers.
        /// </summary>
        public static string managers {
            get {
                return ResourceManager.GetString("managers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manual.
        /// </summary>
        public static string manual {
            get {
                return ResourceManager.GetString("manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manual absence registrations.
        /// </summary>
        public static string manual_absence_notifications {
            get {
                return ResourceManager.GetString("manual_absence_notifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manual registration.
        /// </summary>
        public static string manual_registration {
            get {
                return ResourceManager.GetString("manual_registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manually created note.
        /// </summary>
        public static string manually_created_note {
            get {
                return ResourceManager.GetString("manually_created_note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Manually created note by.
        /// </summary>
        public static string manuel_created_note {
            get {
                return ResourceManager.GetString("manuel_created_note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mark list where numbers are missing - ....
        /// </summary>
        public static string mark_list_where_numbers_are_missing {
            get {
                return ResourceManager.GetString("mark_list_where_numbers_are_missing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mark with.
        /// </summary>
        public static string mark_with {
            get {
                return ResourceManager.GetString("mark_with", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Marts.
        /// </summary>
        public static string marts {
            get {
                return ResourceManager.GetString("marts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner The maximum duration for guest users is between 1 and ....
        /// </summary>
        public static string maximum_duration_for_guest_users_is {
            get {
                return ResourceManager.GetString("maximum_duration_for_guest_users_is", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner The maximum duration for multiple users is between 1 ....
        /// </summary>
        public static string maximum_duration_for_multiple_users_is {
            get {
                return ResourceManager.GetString("maximum_duration_for_multiple_users_is", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner May.
        /// </summary>
        public static string may {
            get {
                return ResourceManager.GetString("may", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Menu.
        /// </summary>
        public static string menu {
            get {
                return ResourceManager.GetString("menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Message.
        /// </summary>
        public static string message {
            get {
                return ResourceManager.GetString("message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Message settings.
        /// </summary>
        public static string message_settings {
            get {
                return ResourceManager.GetString("message_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Message (text).
        /// </summary>
        public static string message_text {
            get {
                return ResourceManager.GetString("message_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Misc.
        /// </summary>
        public static string misc {
            get {
                return ResourceManager.GetString("misc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Misc. information.
        /// </summary>
        public static string misc_information {
            get {
                return ResourceManager.GetString("misc_information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Missing registrations.
        /// </summary>
        public static string missing_registrations {
            get {
                return ResourceManager.GetString("missing_registrations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mobile.
        /// </summary>
        public static string mobile {
            get {
                return ResourceManager.GetString("mobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mobile number.
        /// </summary>
        public static string mobile_number {
            get {
                return ResourceManager.GetString("mobile_number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mobile number or email.
        /// </summary>
        public static string mobile_number_or_email {
            get {
                return ResourceManager.GetString("mobile_number_or_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monday.
        /// </summary>
        public static string monday {
            get {
                return ResourceManager.GetString("monday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monitor only - do not send messages.
        /// </summary>
        public static string monitor_only_do_not_send_messages {
            get {
                return ResourceManager.GetString("monitor_only_do_not_send_messages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monitor this student.
        /// </summary>
        public static string monitor_this_student {
            get {
                return ResourceManager.GetString("monitor_this_student", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monitor your power savings.
        /// </summary>
        public static string monitor_your_power_savings {
            get {
                return ResourceManager.GetString("monitor_your_power_savings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monitoring.
        /// </summary>
        public static string monitoring {
            get {
                return ResourceManager.GetString("monitoring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner month.
        /// </summary>
        public static string month {
            get {
                return ResourceManager.GetString("month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monthly report for the period.
        /// </summary>
        public static string monthly_report_for_the_period {
            get {
                return ResourceManager.GetString("monthly_report_for_the_period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monthly timetable.
        /// </summary>
        public static string monthly_timetable_for {
            get {
                return ResourceManager.GetString("monthly_timetable_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Monthly view.
        /// </summary>
        public static string monthly_view {
            get {
                return ResourceManager.GetString("monthly_view", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner More than one link.
        /// </summary>
        public static string more_than_one_link {
            get {
                return ResourceManager.GetString("more_than_one_link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Multiple courses.
        /// </summary>
        public static string multiple_courses {
            get {
                return ResourceManager.GetString("multiple_courses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Multiple rooms.
        /// </summary>
        public static string multiple_rooms {
            get {
                return ResourceManager.GetString("multiple_rooms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Multiple teachers.
        /// </summary>
        public static string multiple_teachers {
            get {
                return ResourceManager.GetString("multiple_teachers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Multiple user.
        /// </summary>
        public static string multiple_user {
            get {
                return ResourceManager.GetString("multiple_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Multiple users.
        /// </summary>
        public static string multiple_users {
            get {
                return ResourceManager.GetString("multiple_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Must be max ....
        /// </summary>
        public static string must_be_max {
            get {
                return ResourceManager.GetString("must_be_max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Must be minimum ....
        /// </summary>
        public static string must_be_minimum {
            get {
                return ResourceManager.GetString("must_be_minimum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should contain at least one letter (A-Z or a-z)..
        /// </summary>
        public static string must_contain_at_least_one_letter {
            get {
                return ResourceManager.GetString("must_contain_at_least_one_letter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should contain at least one number (0-9)..
        /// </summary>
        public static string must_contain_at_least_one_number {
            get {
                return ResourceManager.GetString("must_contain_at_least_one_number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should contain at least one special character (Ex. !@#$%^&amp;*_+?&quot;&lt;&gt;&apos;&apos;;::^`+|..
        /// </summary>
        public static string must_contain_at_least_one_special_character {
            get {
                return ResourceManager.GetString("must_contain_at_least_one_special_character", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should contain at least one English uppercase letter (A-Z), one lowercase letter (a-z), one number (0-9), and one special character (Ex. !@#$%^&amp;*_+?&quot;&lt;&gt;&apos;&apos;;::^`+|).
        /// </summary>
        public static string must_contain_at_least_one_uk_letter {
            get {
                return ResourceManager.GetString("must_contain_at_least_one_uk_letter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should contain at least one upper case and one lower case letter (A-Z, Æ/. Å, and a-z, æ, ø, å)..
        /// </summary>
        public static string must_contain_at_least_one_uppercase_and_lowercase_letter {
            get {
                return ResourceManager.GetString("must_contain_at_least_one_uppercase_and_lowercase_letter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should not contain your own first name ({0})..
        /// </summary>
        public static string must_not_contain_your_own_firstname {
            get {
                return ResourceManager.GetString("must_not_contain_your_own_firstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should not contain your own last name ({0})..
        /// </summary>
        public static string must_not_contain_your_own_lastname {
            get {
                return ResourceManager.GetString("must_not_contain_your_own_lastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Should not contain your own username ({0})..
        /// </summary>
        public static string must_not_contain_your_own_username {
            get {
                return ResourceManager.GetString("must_not_contain_your_own_username", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner My absence.
        /// </summary>
        public static string my_absence {
            get {
                return ResourceManager.GetString("my_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner My activities.
        /// </summary>
        public static string my_activities {
            get {
                return ResourceManager.GetString("my_activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner n.
        /// </summary>
        public static string n {
            get {
                return ResourceManager.GetString("n", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner n/a.
        /// </summary>
        public static string na {
            get {
                return ResourceManager.GetString("na", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Name.
        /// </summary>
        public static string name {
            get {
                return ResourceManager.GetString("name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Network drive.
        /// </summary>
        public static string network_drive {
            get {
                return ResourceManager.GetString("network_drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner New grades.
        /// </summary>
        public static string new_grades {
            get {
                return ResourceManager.GetString("new_grades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner New group.
        /// </summary>
        public static string new_group {
            get {
                return ResourceManager.GetString("new_group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner New password.
        /// </summary>
        public static string new_password {
            get {
                return ResourceManager.GetString("new_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner News.
        /// </summary>
        public static string news {
            get {
                return ResourceManager.GetString("news", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Next.
        /// </summary>
        public static string next {
            get {
                return ResourceManager.GetString("next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No.
        /// </summary>
        public static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No absence found.
        /// </summary>
        public static string no_absence_found {
            get {
                return ResourceManager.GetString("no_absence_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No absence found on this course / lesson.
        /// </summary>
        public static string no_absence_on_this_course {
            get {
                return ResourceManager.GetString("no_absence_on_this_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No absence registered.
        /// </summary>
        public static string no_absence_registered {
            get {
                return ResourceManager.GetString("no_absence_registered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No access.
        /// </summary>
        public static string no_access {
            get {
                return ResourceManager.GetString("no_access", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No active blocks found.
        /// </summary>
        public static string no_active_blocks_found {
            get {
                return ResourceManager.GetString("no_active_blocks_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner There is no active or future blocks found!
        ///Please contact the teacher (teachers) that should register block participation information..
        /// </summary>
        public static string no_active_or_future_blocks_found {
            get {
                return ResourceManager.GetString("no_active_or_future_blocks_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No active students on the lesson..
        /// </summary>
        public static string no_active_students_on_the_activity {
            get {
                return ResourceManager.GetString("no_active_students_on_the_activity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No active students on this course..
        /// </summary>
        public static string no_active_students_on_this_course {
            get {
                return ResourceManager.GetString("no_active_students_on_this_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No activities are attached to this course..
        /// </summary>
        public static string no_actvities_attached_this_course {
            get {
                return ResourceManager.GetString("no_actvities_attached_this_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No announced exams.
        /// </summary>
        public static string no_announced_exams {
            get {
                return ResourceManager.GetString("no_announced_exams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No block.
        /// </summary>
        public static string no_block {
            get {
                return ResourceManager.GetString("no_block", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No blocks found for this user - please try again!.
        /// </summary>
        public static string no_blocks_found_for_this_user_please_try_again {
            get {
                return ResourceManager.GetString("no_blocks_found_for_this_user_please_try_again", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No card data found.
        /// </summary>
        public static string no_card_data_found {
            get {
                return ResourceManager.GetString("no_card_data_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No card data found.
        /// </summary>
        public static string no_carddata_found {
            get {
                return ResourceManager.GetString("no_carddata_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No courses found.
        /// </summary>
        public static string no_courses_found {
            get {
                return ResourceManager.GetString("no_courses_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No data.
        /// </summary>
        public static string no_data {
            get {
                return ResourceManager.GetString("no_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No data found with the selected criteria.
        /// </summary>
        public static string no_data_found_with_the_selected_criteria {
            get {
                return ResourceManager.GetString("no_data_found_with_the_selected_criteria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner There are no events for monitored students - please try again later..
        /// </summary>
        public static string no_events_for_the_monitored_students {
            get {
                return ResourceManager.GetString("no_events_for_the_monitored_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No exam is selected.
        /// </summary>
        public static string no_exam_is_selected {
            get {
                return ResourceManager.GetString("no_exam_is_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No exams found.
        /// </summary>
        public static string no_exams_found {
            get {
                return ResourceManager.GetString("no_exams_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No exams were found.
        /// </summary>
        public static string no_exams_were_found {
            get {
                return ResourceManager.GetString("no_exams_were_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No grades found.
        /// </summary>
        public static string no_grades_found {
            get {
                return ResourceManager.GetString("no_grades_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No grades were found.
        /// </summary>
        public static string no_grades_were_found {
            get {
                return ResourceManager.GetString("no_grades_were_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No messages were sent to these people.
        /// </summary>
        public static string no_messages_were_sent_to_these_people {
            get {
                return ResourceManager.GetString("no_messages_were_sent_to_these_people", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No note - click to create a new one.
        /// </summary>
        public static string no_note_click_to_create_one {
            get {
                return ResourceManager.GetString("no_note_click_to_create_one", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No note found.
        /// </summary>
        public static string no_notes_found {
            get {
                return ResourceManager.GetString("no_notes_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No note yet.
        /// </summary>
        public static string no_notes_yet {
            get {
                return ResourceManager.GetString("no_notes_yet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No persons found.
        /// </summary>
        public static string no_persons_found {
            get {
                return ResourceManager.GetString("no_persons_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No picture.
        /// </summary>
        public static string no_picture {
            get {
                return ResourceManager.GetString("no_picture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No printouts found.
        /// </summary>
        public static string no_printouts_found {
            get {
                return ResourceManager.GetString("no_printouts_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No registrations.
        /// </summary>
        public static string no_registrations {
            get {
                return ResourceManager.GetString("no_registrations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No registrations found for.
        /// </summary>
        public static string no_registrations_found_for {
            get {
                return ResourceManager.GetString("no_registrations_found_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Could not find any scheduled activities for.
        /// </summary>
        public static string no_scheduled_activities_found_for {
            get {
                return ResourceManager.GetString("no_scheduled_activities_found_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner There is no scheduled activities for the selected account..
        /// </summary>
        public static string no_scheduled_activities_found_for_the_selected_account {
            get {
                return ResourceManager.GetString("no_scheduled_activities_found_for_the_selected_account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner There is no scheduled activities planned for your account..
        /// </summary>
        public static string no_scheduled_activities_found_for_your_account {
            get {
                return ResourceManager.GetString("no_scheduled_activities_found_for_your_account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No scheduled education.
        /// </summary>
        public static string no_scheduled_education {
            get {
                return ResourceManager.GetString("no_scheduled_education", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No sms messages found.
        /// </summary>
        public static string no_sms_messages_found {
            get {
                return ResourceManager.GetString("no_sms_messages_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No messeges were sent within the selected period.
        /// </summary>
        public static string no_sms_messages_were_sent_within_the_selected_range {
            get {
                return ResourceManager.GetString("no_sms_messages_were_sent_within_the_selected_range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No students.
        /// </summary>
        public static string no_students {
            get {
                return ResourceManager.GetString("no_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No students on the activity..
        /// </summary>
        public static string no_students_on_the_activity {
            get {
                return ResourceManager.GetString("no_students_on_the_activity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No students on this course..
        /// </summary>
        public static string no_students_on_this_course {
            get {
                return ResourceManager.GetString("no_students_on_this_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No teachers found.
        /// </summary>
        public static string no_teachers_found {
            get {
                return ResourceManager.GetString("no_teachers_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No thanks.
        /// </summary>
        public static string no_thanks {
            get {
                return ResourceManager.GetString("no_thanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No user data found.
        /// </summary>
        public static string no_user_data_found {
            get {
                return ResourceManager.GetString("no_user_data_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No users associated with your account..
        /// </summary>
        public static string no_users_associated_with_your_account {
            get {
                return ResourceManager.GetString("no_users_associated_with_your_account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner No visual indications.
        /// </summary>
        public static string no_visual_indications {
            get {
                return ResourceManager.GetString("no_visual_indications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner None active.
        /// </summary>
        public static string none_active {
            get {
                return ResourceManager.GetString("none_active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Not enough data.
        /// </summary>
        public static string not_enough_data {
            get {
                return ResourceManager.GetString("not_enough_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Not monitored.
        /// </summary>
        public static string not_monitored {
            get {
                return ResourceManager.GetString("not_monitored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Not actually sent - this is the senders name.
        /// </summary>
        public static string not_sent_to_sms_gateway {
            get {
                return ResourceManager.GetString("not_sent_to_sms_gateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Not tracked.
        /// </summary>
        public static string not_tracked {
            get {
                return ResourceManager.GetString("not_tracked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Not visible!.
        /// </summary>
        public static string not_visible {
            get {
                return ResourceManager.GetString("not_visible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note.
        /// </summary>
        public static string note {
            get {
                return ResourceManager.GetString("note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note for.
        /// </summary>
        public static string note_for {
            get {
                return ResourceManager.GetString("note_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note from Admin System.
        /// </summary>
        public static string note_from_admin_system {
            get {
                return ResourceManager.GetString("note_from_admin_system", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note from TimetableBlockAttendance Protocol.
        /// </summary>
        public static string note_from_timetableblockattendance_protocol {
            get {
                return ResourceManager.GetString("note_from_timetableblockattendance_protocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note: Shows up on the &apos;Counseling centre - Opgaver&apos; page..
        /// </summary>
        public static string note_only_visible_for_counselors {
            get {
                return ResourceManager.GetString("note_only_visible_for_counselors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note that all lessons with the same absence will receive the same reason..
        /// </summary>
        public static string note_that_all_lessons_with_the_same_absence_will_receive_the_same_reason {
            get {
                return ResourceManager.GetString("note_that_all_lessons_with_the_same_absence_will_receive_the_same_reason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note, that you have the possibility to limit the access to the note, so that the note is not visible to other that you and other counselors..
        /// </summary>
        public static string note_that_you_have_the_possibility_to_limit_access_to_the_note_so_that_the_note_isnt_visible_to_other_that_you_and_other_conselours {
            get {
                return ResourceManager.GetString("note_that_you_have_the_possibility_to_limit_access_to_the_note_so_that_the_note_isnt" +
                        "_visible_to_other_that_you_and_other_conselours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note: Visible for counselors..
        /// </summary>
        public static string note_visible_info {
            get {
                return ResourceManager.GetString("note_visible_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Notes for the student.
        /// </summary>
        public static string notes_for_the_student {
            get {
                return ResourceManager.GetString("notes_for_the_student", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing active.
        /// </summary>
        public static string nothing_active {
            get {
                return ResourceManager.GetString("nothing_active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing found.
        /// </summary>
        public static string nothing_found {
            get {
                return ResourceManager.GetString("nothing_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing found - please try a broader search.
        /// </summary>
        public static string nothing_found_please_try_a_broader_search {
            get {
                return ResourceManager.GetString("nothing_found_please_try_a_broader_search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing registered yet.
        /// </summary>
        public static string nothing_registered_yet {
            get {
                return ResourceManager.GetString("nothing_registered_yet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing selected.
        /// </summary>
        public static string nothing_selected {
            get {
                return ResourceManager.GetString("nothing_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Nothing sent since the message is blank.
        /// </summary>
        public static string nothing_sent_since_the_message_is_blank {
            get {
                return ResourceManager.GetString("nothing_sent_since_the_message_is_blank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner November.
        /// </summary>
        public static string november {
            get {
                return ResourceManager.GetString("november", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of absentees.
        /// </summary>
        public static string number_of_absentees {
            get {
                return ResourceManager.GetString("number_of_absentees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of activities.
        /// </summary>
        public static string number_of_activities {
            get {
                return ResourceManager.GetString("number_of_activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of characters left.
        /// </summary>
        public static string number_of_characters_left {
            get {
                return ResourceManager.GetString("number_of_characters_left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of courses.
        /// </summary>
        public static string number_of_courses {
            get {
                return ResourceManager.GetString("number_of_courses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of days back.
        /// </summary>
        public static string number_of_days_back {
            get {
                return ResourceManager.GetString("number_of_days_back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of grades.
        /// </summary>
        public static string number_of_grades {
            get {
                return ResourceManager.GetString("number_of_grades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of lessons.
        /// </summary>
        public static string number_of_lessons {
            get {
                return ResourceManager.GetString("number_of_lessons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of lessons in selected period.
        /// </summary>
        public static string number_of_lessons_in_selected_period {
            get {
                return ResourceManager.GetString("number_of_lessons_in_selected_period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Numbers of lessons which is not registered for yet.
        /// </summary>
        public static string number_of_lessons_which_is_not_registered_for_yet {
            get {
                return ResourceManager.GetString("number_of_lessons_which_is_not_registered_for_yet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Numbers of lessons with.
        /// </summary>
        public static string number_of_lessons_with {
            get {
                return ResourceManager.GetString("number_of_lessons_with", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of missing registrations - were you teached.
        /// </summary>
        public static string number_of_missing_registrations_were_you_teached {
            get {
                return ResourceManager.GetString("number_of_missing_registrations_were_you_teached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of participants.
        /// </summary>
        public static string number_of_participants {
            get {
                return ResourceManager.GetString("number_of_participants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of registrations for the teacher.
        /// </summary>
        public static string number_of_registrations_for_the_teacher {
            get {
                return ResourceManager.GetString("number_of_registrations_for_the_teacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of results.
        /// </summary>
        public static string number_of_results {
            get {
                return ResourceManager.GetString("number_of_results", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of SMS messages that were not sent correctly within the past 48 hours.
        /// </summary>
        public static string number_of_sms_messages_that_were_not_sent_correctly_within_the_past_48_hours {
            get {
                return ResourceManager.GetString("number_of_sms_messages_that_were_not_sent_correctly_within_the_past_48_hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of students per zipcode.
        /// </summary>
        public static string number_of_students_per_zipcode {
            get {
                return ResourceManager.GetString("number_of_students_per_zipcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of teachers.
        /// </summary>
        public static string number_of_teachers {
            get {
                return ResourceManager.GetString("number_of_teachers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of users.
        /// </summary>
        public static string number_of_users {
            get {
                return ResourceManager.GetString("number_of_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number sick leave.
        /// </summary>
        public static string number_sick_leave {
            get {
                return ResourceManager.GetString("number_sick_leave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number used.
        /// </summary>
        public static string number_used {
            get {
                return ResourceManager.GetString("number_used", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Number of minutes are the numbers of minutes the student must be registrated as absent (prior to the lesson start) after the teacher have been notified..
        /// </summary>
        public static string numbers_of_minutes_info {
            get {
                return ResourceManager.GetString("numbers_of_minutes_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner October.
        /// </summary>
        public static string october {
            get {
                return ResourceManager.GetString("october", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner of.
        /// </summary>
        public static string of {
            get {
                return ResourceManager.GetString("of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Ok.
        /// </summary>
        public static string ok {
            get {
                return ResourceManager.GetString("ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Old password.
        /// </summary>
        public static string old_password {
            get {
                return ResourceManager.GetString("old_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner One or more users have opted out of receiving sms messages.
        /// </summary>
        public static string one_or_more_users_have_opted_out_of_receiving_sms_messages {
            get {
                return ResourceManager.GetString("one_or_more_users_have_opted_out_of_receiving_sms_messages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner One or more users in the selected course has opted out of receiving sms messages.
        /// </summary>
        public static string one_or_more_users_in_the_selected_course_has_opted_out_of_receiving_sms_messages {
            get {
                return ResourceManager.GetString("one_or_more_users_in_the_selected_course_has_opted_out_of_receiving_sms_messages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only.
        /// </summary>
        public static string only {
            get {
                return ResourceManager.GetString("only", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner only current semester.
        /// </summary>
        public static string only_current_semester {
            get {
                return ResourceManager.GetString("only_current_semester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only current students.
        /// </summary>
        public static string only_current_students {
            get {
                return ResourceManager.GetString("only_current_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only guest users can be edited - you can only select one at a time - and it must be a guest user!.
        /// </summary>
        public static string only_guest_users_can_be_edited_you_can_only_select_one_at_a_time_and_it_must_be_a_guest_user {
            get {
                return ResourceManager.GetString("only_guest_users_can_be_edited_you_can_only_select_one_at_a_time_and_it_must_be_a_gue" +
                        "st_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only national mobile numbers are allowed....
        /// </summary>
        public static string only_national_mobile_numbers_are_allowed {
            get {
                return ResourceManager.GetString("only_national_mobile_numbers_are_allowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only today.
        /// </summary>
        public static string only_today {
            get {
                return ResourceManager.GetString("only_today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Only visible for counselors.
        /// </summary>
        public static string only_visible_for_counselors {
            get {
                return ResourceManager.GetString("only_visible_for_counselors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Open popup.
        /// </summary>
        public static string open_popup {
            get {
                return ResourceManager.GetString("open_popup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Opted out of sms messages.
        /// </summary>
        public static string opted_out_of_sms_messages {
            get {
                return ResourceManager.GetString("opted_out_of_sms_messages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Or by email ....
        /// </summary>
        public static string or_by_email {
            get {
                return ResourceManager.GetString("or_by_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview.
        /// </summary>
        public static string overview {
            get {
                return ResourceManager.GetString("overview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview for.
        /// </summary>
        public static string overview_for {
            get {
                return ResourceManager.GetString("overview_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview for periods.
        /// </summary>
        public static string overview_for_periods {
            get {
                return ResourceManager.GetString("overview_for_periods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview for school.
        /// </summary>
        public static string overview_for_school {
            get {
                return ResourceManager.GetString("overview_for_school", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview of teachers.
        /// </summary>
        public static string overview_of_teachers {
            get {
                return ResourceManager.GetString("overview_of_teachers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview of todays card registrations.
        /// </summary>
        public static string overview_of_todays_card_registrations {
            get {
                return ResourceManager.GetString("overview_of_todays_card_registrations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Overview of your registered absence.
        /// </summary>
        public static string overview_of_your_registered_absence {
            get {
                return ResourceManager.GetString("overview_of_your_registered_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Page.
        /// </summary>
        public static string page {
            get {
                return ResourceManager.GetString("page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner  Page Preview.
        /// </summary>
        public static string page_preview {
            get {
                return ResourceManager.GetString("page_preview", resourceCulture);
            }
        }
    }
}
