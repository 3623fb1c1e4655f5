namespace FenvoRo.App_GlobalResources {
    public partial class Site {

        /// <summary>
        ///   Looks up a localized string similar to Fejl ved hentning af data.
        /// </summary>
        public static string error_retrieving_data {
            get {
                return ResourceManager.GetString("error_retrieving_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der er {0} fejl i de valgte datoer.
        /// </summary>
        public static string errors_in_chosen_dates {
            get {
                return ResourceManager.GetString("errors_in_chosen_dates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fejl i alt er forekommet fra {0} til {1}.
        /// </summary>
        public static string errors_in_total_have_occurred_for {
            get {
                return ResourceManager.GetString("errors_in_total_have_occurred_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Evalueringsformular.
        /// </summary>
        public static string evaluation_form {
            get {
                return ResourceManager.GetString("evaluation_form", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Begivenheder.
        /// </summary>
        public static string events {
            get {
                return ResourceManager.GetString("events", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beviser.
        /// </summary>
        public static string exam_form {
            get {
                return ResourceManager.GetString("exam_form", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eksamenshåndtering.
        /// </summary>
        public static string exam_handling {
            get {
                return ResourceManager.GetString("exam_handling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eksamensinformation.
        /// </summary>
        public static string exam_info {
            get {
                return ResourceManager.GetString("exam_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eksamensstyring.
        /// </summary>
        public static string exam_management {
            get {
                return ResourceManager.GetString("exam_management", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eksamener der håndteres via UMS.
        /// </summary>
        public static string exams_handled_by_ums {
            get {
                return ResourceManager.GetString("exams_handled_by_ums", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undtagelser.
        /// </summary>
        public static string exceptions {
            get {
                return ResourceManager.GetString("exceptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vis ikke til brugere der er administratorer.
        /// </summary>
        public static string exclude_admin_header {
            get {
                return ResourceManager.GetString("exclude_admin_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disse vil også blive vist til elever og andre brugere.
        /// </summary>
        public static string exclude_admin_text {
            get {
                return ResourceManager.GetString("exclude_admin_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undtagelsesperiode.
        /// </summary>
        public static string exclusion_period {
            get {
                return ResourceManager.GetString("exclusion_period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Udløbsdato.
        /// </summary>
        public static string expiration_date {
            get {
                return ResourceManager.GetString("expiration_date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ekstern email adresse.
        /// </summary>
        public static string external_email_address {
            get {
                return ResourceManager.GetString("external_email_address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to februar.
        /// </summary>
        public static string february {
            get {
                return ResourceManager.GetString("february", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filtrer.
        /// </summary>
        public static string filter_button {
            get {
                return ResourceManager.GetString("filter_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fra.
        /// </summary>
        public static string filter_from {
            get {
                return ResourceManager.GetString("filter_from", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Institution.
        /// </summary>
        public static string filter_institution {
            get {
                return ResourceManager.GetString("filter_institution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ingen valgt.
        /// </summary>
        public static string filter_none_selected {
            get {
                return ResourceManager.GetString("filter_none_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Henvendelsessted.
        /// </summary>
        public static string filter_referral_category {
            get {
                return ResourceManager.GetString("filter_referral_category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Søg...
        /// </summary>
        public static string filter_search_placeholder {
            get {
                return ResourceManager.GetString("filter_search_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Til.
        /// </summary>
        public static string filter_to {
            get {
                return ResourceManager.GetString("filter_to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvem bruger dette?.
        /// </summary>
        public static string find_owner {
            get {
                return ResourceManager.GetString("find_owner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find ejeren af Papercut printeren.
        /// </summary>
        public static string find_papercut_brick_owner {
            get {
                return ResourceManager.GetString("find_papercut_brick_owner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fornavn.
        /// </summary>
        public static string first_name {
            get {
                return ResourceManager.GetString("first_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For yderligere søgeparametre, opsnævr søgeområdet..
        /// </summary>
        public static string for_a_more_specific_search_refine_search_area {
            get {
                return ResourceManager.GetString("for_a_more_specific_search_refine_search_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to til.
        /// </summary>
        public static string for_education {
            get {
                return ResourceManager.GetString("for_education", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to for perioden.
        /// </summary>
        public static string for_schoolperiod {
            get {
                return ResourceManager.GetString("for_schoolperiod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to for semesteret.
        /// </summary>
        public static string for_semester {
            get {
                return ResourceManager.GetString("for_semester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glemt password.
        /// </summary>
        public static string forgot_password {
            get {
                return ResourceManager.GetString("forgot_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Videresende alle emails til en privat adresse.
        /// </summary>
        public static string forward_all_of_your_future_emails_to_your_private_email_address {
            get {
                return ResourceManager.GetString("forward_all_of_your_future_emails_to_your_private_email_address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Videresend din email.
        /// </summary>
        public static string forward_your_email {
            get {
                return ResourceManager.GetString("forward_your_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fundet.
        /// </summary>
        public static string found {
            get {
                return ResourceManager.GetString("found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fandt {0} søgninger.
        /// </summary>
        public static string found_xx_hits {
            get {
                return ResourceManager.GetString("found_xx_hits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to fredag.
        /// </summary>
        public static string friday {
            get {
                return ResourceManager.GetString("friday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forside.
        /// </summary>
        public static string frontpage {
            get {
                return ResourceManager.GetString("frontpage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fremtidige blokeringer.
        /// </summary>
        public static string future_blocks {
            get {
                return ResourceManager.GetString("future_blocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der er fremtidige blokeringer.
        /// </summary>
        public static string future_blocks_found {
            get {
                return ResourceManager.GetString("future_blocks_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der er fremtidige blokeringer.
        ///Ønsker du at fjerne alle eller kun dags dato blokeringer?.
        /// </summary>
        public static string future_blocks_found_do_want_to_remove_all_blocks_or_only_todays_blocks {
            get {
                return ResourceManager.GetString("future_blocks_found_do_want_to_remove_all_blocks_or_only_todays_blocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Søgning godkendt.
        /// </summary>
        public static string FutureAbsence_Approved_Status {
            get {
                return ResourceManager.GetString("FutureAbsence_Approved_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forbereder udgivelse.
        /// </summary>
        public static string FutureAbsence_InProgress_Status {
            get {
                return ResourceManager.GetString("FutureAbsence_InProgress_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Søgning afventer.
        /// </summary>
        public static string FutureAbsence_Pending_Status {
            get {
                return ResourceManager.GetString("FutureAbsence_Pending_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Søgning ikke godkendt.
        /// </summary>
        public static string FutureAbsence_Rejected_Status {
            get {
                return ResourceManager.GetString("FutureAbsence_Rejected_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generelle nyheder fra skolen.
        /// </summary>
        public static string general_news_from_the_school {
            get {
                return ResourceManager.GetString("general_news_from_the_school", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generer PDF.
        /// </summary>
        public static string generate_pdf {
            get {
                return ResourceManager.GetString("generate_pdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Geografisk.
        /// </summary>
        public static string geografical {
            get {
                return ResourceManager.GetString("geografical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Geografisk.
        /// </summary>
        public static string geographically {
            get {
                return ResourceManager.GetString("geographically", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Geografisk fordeling af fravær på skolen.
        /// </summary>
        public static string geographically_attendance_for_the_school {
            get {
                return ResourceManager.GetString("geographically_attendance_for_the_school", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Geografisk fordeling af elever.
        /// </summary>
        public static string geographically_overview {
            get {
                return ResourceManager.GetString("geographically_overview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du se den miljømæssige besparelse for hver linje.
        /// </summary>
        public static string get_an_overview_of_saved_power_consumption {
            get {
                return ResourceManager.GetString("get_an_overview_of_saved_power_consumption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Til forsiden.
        /// </summary>
        public static string go_to_front_page {
            get {
                return ResourceManager.GetString("go_to_front_page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Næste dag.
        /// </summary>
        public static string go_to_the_next_day {
            get {
                return ResourceManager.GetString("go_to_the_next_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Næste dag med skemalagte aktiviteter.
        /// </summary>
        public static string go_to_the_next_scheduled_day {
            get {
                return ResourceManager.GetString("go_to_the_next_scheduled_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forrige dag.
        /// </summary>
        public static string go_to_the_previous_day {
            get {
                return ResourceManager.GetString("go_to_the_previous_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sidste dag med skemalagte aktiviteter.
        /// </summary>
        public static string go_to_the_previous_scheduled_day {
            get {
                return ResourceManager.GetString("go_to_the_previous_scheduled_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I dag.
        /// </summary>
        public static string go_to_today {
            get {
                return ResourceManager.GetString("go_to_today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to God.
        /// </summary>
        public static string good_progress {
            get {
                return ResourceManager.GetString("good_progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gennemsnit.
        /// </summary>
        public static string grade_average {
            get {
                return ResourceManager.GetString("grade_average", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Karakterliste.
        /// </summary>
        public static string grade_list {
            get {
                return ResourceManager.GetString("grade_list", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Karakterer.
        /// </summary>
        public static string grades {
            get {
                return ResourceManager.GetString("grades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Karakterer til.
        /// </summary>
        public static string grades_for {
            get {
                return ResourceManager.GetString("grades_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf over karakterer.
        /// </summary>
        public static string graph_header {
            get {
                return ResourceManager.GetString("graph_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf over fravær.
        /// </summary>
        public static string graph_of_absence {
            get {
                return ResourceManager.GetString("graph_of_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gruppedrev.
        /// </summary>
        public static string group_folder {
            get {
                return ResourceManager.GetString("group_folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gruppedrev (Administration).
        /// </summary>
        public static string group_folder_administration {
            get {
                return ResourceManager.GetString("group_folder_administration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gruppenavn.
        /// </summary>
        public static string group_name {
            get {
                return ResourceManager.GetString("group_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gruppenavn er påkrævet.
        /// </summary>
        public static string group_name_is_required {
            get {
                return ResourceManager.GetString("group_name_is_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gruppenavne.
        /// </summary>
        public static string group_names {
            get {
                return ResourceManager.GetString("group_names", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forældremyndighedshaver.
        /// </summary>
        public static string guardian {
            get {
                return ResourceManager.GetString("guardian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forældremyndighedshaver.
        /// </summary>
        public static string guardian_info {
            get {
                return ResourceManager.GetString("guardian_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gæst.
        /// </summary>
        public static string guest {
            get {
                return ResourceManager.GetString("guest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Udskriv gæstebruger.
        /// </summary>
        public static string guest_user_print {
            get {
                return ResourceManager.GetString("guest_user_print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Oversigt over gæstebrugere.
        /// </summary>
        public static string guest_users {
            get {
                return ResourceManager.GetString("guest_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gæstebrugere har en maksimal levetid på 1 dag.
        /// </summary>
        public static string guestusers_has_a_max_lifespan_of_1_day {
            get {
                return ResourceManager.GetString("guestusers_has_a_max_lifespan_of_1_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to er ikke aktiveret, hvorfor du ikke kan nulstille brugerens password.
        /// </summary>
        public static string has_been_disabled_therefore_you_cannot_reset_the_users_password {
            get {
                return ResourceManager.GetString("has_been_disabled_therefore_you_cannot_reset_the_users_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to er nu blevet oprettet. Password er.
        /// </summary>
        public static string has_now_been_created_the_password_is {
            get {
                return ResourceManager.GetString("has_now_been_created_the_password_is", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to er nu fjernet.
        /// </summary>
        public static string have_now_been_removed {
            get {
                return ResourceManager.GetString("have_now_been_removed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overskrift.
        /// </summary>
        public static string headline {
            get {
                return ResourceManager.GetString("headline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to holdt.
        /// </summary>
        public static string held {
            get {
                return ResourceManager.GetString("held", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hej og velkommen til den nye udgave af UMS Elevstatistik
        /// Vil du hjælpe os med at forbedre statistik-modulet?
        /// Vi har brug for alle de tilbagemeldinger vi kan få, så send os alle input og fejlmeldinger, via en email til&lt;a href=&quot;mailto:feedback@statistics.example&quot;&gt;feedback@statistics.example&lt;/a&gt;.
        /// </summary>
        public static string hello_og_welcome_to_the_new_attendance_statistic__we_need_all_the_feedback_that_we_can_get_so_send_all_ideas_proposals_and_errors_to {
            get {
                return ResourceManager.GetString("hello_og_welcome_to_the_new_attendance_statistic__we_need_all_the_feedback_that_we_can_get_so_send_all_ideas_proposals_and_errors_to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hjælp.
        /// </summary>
        public static string help {
            get {
                return ResourceManager.GetString("help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hjælp en bruger med at få nyt password.
        /// </summary>
        public static string help_a_user_get_a_new_password {
            get {
                return ResourceManager.GetString("help_a_user_get_a_new_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Den valgte bruger har ikke et mobilnummer, der vil blive sendt en e-mail i stedet.
        /// </summary>
        public static string help_text_email_only {
            get {
                return ResourceManager.GetString("help_text_email_only", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email modtagerne har mobilnummer tilknyttet, de vil derfor modtage både email og SMS. I en evt. filterprocedure (Mail Merge) kan de mest typiske forældemyndighedsfelter bruges: forældre.email1, forældre.email2, forældre.email3, forældre.email4 og forældre.hjemmetlf.  Øvrige brugere undtagen Lærer og Elev begrænses til DAO-brugere med mobilnummer. Administratoren kan ikke filtreres fra.
        /// </summary>
        public static string helptext_email__sms {
            get {
                return ResourceManager.GetString("helptext_email__sms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du tilføje en begivenhedsindstilling til den valgte indstilling.
        /// </summary>
        public static string here_you_can_add_an_event_setting_to_be_used_for_the_selected_setting {
            get {
                return ResourceManager.GetString("here_you_can_add_an_event_setting_to_be_used_for_the_selected_setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du opbygge og redigere dit velkomstmodul.
        /// </summary>
        public static string here_you_can_build_and_edit_your_welcome_module {
            get {
                return ResourceManager.GetString("here_you_can_build_and_edit_your_welcome_module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du ændre indstillinger for sygdomsfravær for medarbejdere.
        /// </summary>
        public static string here_you_can_change_the_settings_used_for_sick_absence_for_employees {
            get {
                return ResourceManager.GetString("here_you_can_change_the_settings_used_for_sick_absence_for_employees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du ændre ops til dine SMS-beskeder såsom massemails, SMS beskeder og velkomstmodulet.
        /// </summary>
        public static string here_you_can_change_the_system_setup_such_as_mail_merge_sms_messages_and_the_welcome_module {
            get {
                return ResourceManager.GetString("here_you_can_change_the_system_setup_such_as_mail_merge_sms_messages_and_the_welcome_module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du ændre dit nuværende password.
        /// </summary>
        public static string here_you_can_change_your_existing_password {
            get {
                return ResourceManager.GetString("here_you_can_change_your_existing_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du ændre din fremtidige sygefraværsregistrering.
        /// </summary>
        public static string here_you_can_change_your_future_sick_registration {
            get {
                return ResourceManager.GetString("here_you_can_change_your_future_sick_registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette en begivenhed.
        /// </summary>
        public static string here_you_can_create_an_event {
            get {
                return ResourceManager.GetString("here_you_can_create_an_event", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette, redigere og slette e-mail-skabeloner.
        /// </summary>
        public static string here_you_can_create_edit_and_delete_email_templates {
            get {
                return ResourceManager.GetString("here_you_can_create_edit_and_delete_email_templates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette, redigere og slette modtagere.
        /// </summary>
        public static string here_you_can_create_edit_and_delete_recipients {
            get {
                return ResourceManager.GetString("here_you_can_create_edit_and_delete_recipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette, redigere og slette SMS-nøgleord.
        /// </summary>
        public static string here_you_can_create_edit_and_delete_sms_keywords {
            get {
                return ResourceManager.GetString("here_you_can_create_edit_and_delete_sms_keywords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette eller redigere skoleinformationen i appen.
        /// </summary>
        public static string here_you_can_create_or_edit_the_school_information_shown_in_the_app {
            get {
                return ResourceManager.GetString("here_you_can_create_or_edit_the_school_information_shown_in_the_app", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du administrere SMS-nyhedsoprettelsestjenesten.
        /// </summary>
        public static string here_you_can_manage_the_sms_news_service {
            get {
                return ResourceManager.GetString("here_you_can_manage_the_sms_news_service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du angive begivenheder.
        /// </summary>
        public static string here_you_can_set_up_events {
            get {
                return ResourceManager.GetString("here_you_can_set_up_events", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du indstille, hvilke begivenheder der udløser e-mails.
        /// </summary>
        public static string here_you_can_set_up_the_events_that_trigger_emails {
            get {
                return ResourceManager.GetString("here_you_can_set_up_the_events_that_trigger_emails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du stilarte dit velkomstportal for at tilpasse den til skoledesignet og mærkevarer.
        /// </summary>
        public static string here_you_can_style_your_welcome_portal_to_align_it_with_the_school_design_and_branding {
            get {
                return ResourceManager.GetString("here_you_can_style_your_welcome_portal_to_align_it_with_the_school_design_and_branding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du abonnere på udvalgte services: Skolen sender en SMS til dit mobilnummer så snart der er en ny nyhed eller en liste kommer på banen.
        /// </summary>
        public static string here_you_can_subscribe_to_different_sms_services {
            get {
                return ResourceManager.GetString("here_you_can_subscribe_to_different_sms_services", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hej.
        /// </summary>
        public static string hi {
            get {
                return ResourceManager.GetString("hi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Høj.
        /// </summary>
        public static string high {
            get {
                return ResourceManager.GetString("high", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Historik.
        /// </summary>
        public static string history {
            get {
                return ResourceManager.GetString("history", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hits.
        /// </summary>
        public static string hits {
            get {
                return ResourceManager.GetString("hits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hjemmedrev.
        /// </summary>
        public static string home_drive {
            get {
                return ResourceManager.GetString("home_drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hjemmegruppe.
        /// </summary>
        public static string home_group {
            get {
                return ResourceManager.GetString("home_group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hjemmetelefon.
        /// </summary>
        public static string home_phone {
            get {
                return ResourceManager.GetString("home_phone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lektier.
        /// </summary>
        public static string homework {
            get {
                return ResourceManager.GetString("homework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to timer.
        /// </summary>
        public static string hours {
            get {
                return ResourceManager.GetString("hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to timer før.
        /// </summary>
        public static string hours_before {
            get {
                return ResourceManager.GetString("hours_before", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to timer før den første time i dagen.
        /// </summary>
        public static string hours_before_first_lesson {
            get {
                return ResourceManager.GetString("hours_before_first_lesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jeg ønsker ikke at modtage beskeder via det hosted SMS-modul fra skolen.
        /// </summary>
        public static string i_do_not_want_to_receive_sms_messages_from_the_school {
            get {
                return ResourceManager.GetString("i_do_not_want_to_receive_sms_messages_from_the_school", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id.
        /// </summary>
        public static string id {
            get {
                return ResourceManager.GetString("id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis eleven er aktiv uden en periode, vises total fremmødeprocenten istedet..
        /// </summary>
        public static string if_the_student_is_active_without_a_schoolperiod_the_total_attendancepercentage_is_used_instead {
            get {
                return ResourceManager.GetString("if_the_student_is_active_without_a_schoolperiod_the_total_attendancepercentage_is_used_instead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis eleven er aktiv uden en påbegyndt undervisning, vises total fremmødeprocenten istedet..
        /// </summary>
        public static string if_the_student_is_active_without_having_a_specific_education_the_total_attendancepercentage_is_used_instead {
            get {
                return ResourceManager.GetString("if_the_student_is_active_without_having_a_specific_education_the_total_attendancepercentage_is_used_instead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis eleven ikke er aktiv på en undervisning, vis der total-procenten.
        /// </summary>
        public static string if_the_student_isnt_active_on_a_education_the_total_percentage_is_shown {
            get {
                return ResourceManager.GetString("if_the_student_isnt_active_on_a_education_the_total_percentage_is_shown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis eleven ikke er er aktiv på en periode, vises total-procenten.
        /// </summary>
        public static string if_the_student_isnt_active_on_a_schoolperiod_the_total_percentage_is_shown {
            get {
                return ResourceManager.GetString("if_the_student_isnt_active_on_a_schoolperiod_the_total_percentage_is_shown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis eleven ikke er aktiv på et semester vises total-procent.
        /// </summary>
        public static string if_the_student_isnt_active_on_a_semester_the_total_percentage_is_shown {
            get {
                return ResourceManager.GetString("if_the_student_isnt_active_on_a_semester_the_total_percentage_is_shown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis denne er valgt bliver bruger spurgt om at skrive en kommentar..
        /// </summary>
        public static string if_this_is_marked_give_option_to_write_note {
            get {
                return ResourceManager.GetString("if_this_is_marked_give_option_to_write_note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis du er tilmeldt et fag, der ikke er listet her, eller hvis nogle af ovenstående data ikke er korrekte, skal du kontakte skolens elevadministration.
        /// </summary>
        public static string if_you_are_enrolled_in_courses_that_are_not_listed_or_if_some_data_are_not_correct_please_contact_the_student_administration {
            get {
                return ResourceManager.GetString("if_you_are_enrolled_in_courses_that_are_not_listed_or_if_some_data_are_not_correct_please_contact_the_student_administration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis du leder efter fremtidige blokeringer, kan disse findes på forsiden.
        /// </summary>
        public static string if_you_are_looking_for_future_blocks_they_can_be_found_on_the_frontpage {
            get {
                return ResourceManager.GetString("if_you_are_looking_for_future_blocks_they_can_be_found_on_the_frontpage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis du mener, der er fejl i ovenstående registreringer, skal du kontakte skolens elevadministration.
        /// </summary>
        public static string if_you_believe_there_are_any_wrong_registrations_please_contact_the_student_administration {
            get {
                return ResourceManager.GetString("if_you_believe_there_are_any_wrong_registrations_please_contact_the_student_administration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis du sletter dit telefonnr., vil alle dine nuværende abonnementer for SMS-tjenesten blive slettet. Er dette ok?.
        /// </summary>
        public static string if_you_delete_your_mobile_number_all_your_current_sms_service_subscriptions_will_be_deleted_it_this_ok {
            get {
                return ResourceManager.GetString("if_you_delete_your_mobile_number_all_your_current_sms_service_subscriptions_will_be_deleted_it_this_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvis du havde nogle planlagte aktiviteter, fx til bysport, vil din eventuelle fremmøde eller fravær for denne aktivitet vises som registreret i den pågældende lektion. Der tages ikke højde for planlagte aktiviteter..
        /// </summary>
        public static string if_you_had_any_scheduled_activities_bla_bla {
            get {
                return ResourceManager.GetString("if_you_had_any_scheduled_activities_bla_bla", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ulovlig.
        /// </summary>
        public static string illegal {
            get {
                return ResourceManager.GetString("illegal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ulovligt fravær.
        /// </summary>
        public static string illegal_absence {
            get {
                return ResourceManager.GetString("illegal_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ulovlig.
        /// </summary>
        public static string illegal_label {
            get {
                return ResourceManager.GetString("illegal_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anonym.
        /// </summary>
        public static string image_webservice_tester_anonymous {
            get {
                return ResourceManager.GetString("image_webservice_tester_anonymous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link for.
        /// </summary>
        public static string image_webservice_tester_link_for {
            get {
                return ResourceManager.GetString("image_webservice_tester_link_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        public static string image_webservice_tester_normal {
            get {
                return ResourceManager.GetString("image_webservice_tester_normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Privacy indstillinger.
        /// </summary>
        public static string image_webservice_tester_privacy_settings {
            get {
                return ResourceManager.GetString("image_webservice_tester_privacy_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Viser billeder for.
        /// </summary>
        public static string image_webservice_tester_showing_images_for {
            get {
                return ResourceManager.GetString("image_webservice_tester_showing_images_for", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bruger ikke fundet.
        /// </summary>
        public static string image_webservice_tester_user_not_found {
            get {
                return ResourceManager.GetString("image_webservice_tester_user_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inaktive sider.
        /// </summary>
        public static string inactive_pages {
            get {
                return ResourceManager.GetString("inactive_pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inkluder fremtidige brugere?.
        /// </summary>
        public static string include_future_participants {
            get {
                return ResourceManager.GetString("include_future_participants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inkluder fremtidige elever?.
        /// </summary>
        public static string include_future_students {
            get {
                return ResourceManager.GetString("include_future_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inkluder gamle elever?.
        /// </summary>
        public static string include_veeery_old_students {
            get {
                return ResourceManager.GetString("include_veeery_old_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inkluderer tidligere elever.
        /// </summary>
        public static string includes_former_students {
            get {
                return ResourceManager.GetString("includes_former_students", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        public static string info {
            get {
                return ResourceManager.GetString("info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information om eleven.
        /// </summary>
        public static string info_about_the_student {
            get {
                return ResourceManager.GetString("info_about_the_student", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information for elev.
        /// </summary>
        public static string info_for_student {
            get {
                return ResourceManager.GetString("info_for_student", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information vedrørende filformatet.
        /// </summary>
        public static string info_on_fileformat {
            get {
                return ResourceManager.GetString("info_on_fileformat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to En af de valgte brugere har ikke et mobilnummer. Brugeren vil modtage en mail i stedet.
        /// </summary>
        public static string info_one_of_the_selected_users_does_not_have_a_mobile_number_the_user_will_receive_an_email_instead {
            get {
                return ResourceManager.GetString("info_one_of_the_selected_users_does_not_have_a_mobile_number_the_user_will_receive_an_email_instead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to En eller flere af de valgte brugere har ikke et mobilnummer. Brugeren vil modtage en mail i stedet.
        /// </summary>
        public static string info_one_or_more_users_do_not_have_a_mobile_number_these_users_will_receive_an_email_instead {
            get {
                return ResourceManager.GetString("info_one_or_more_users_do_not_have_a_mobile_number_these_users_will_receive_an_email_instead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Brugeren har ikke et mobilnummer. Brugeren vil modtage en mail i stedet.
        /// </summary>
        public static string info_the_selected_user_does_not_have_a_mobile_number_listed_the_user_will_receive_an_email_instead {
            get {
                return ResourceManager.GetString("info_the_selected_user_does_not_have_a_mobile_number_listed_the_user_will_receive_an_email_instead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Informationen blev slettet.
        /// </summary>
        public static string information_deleted {
            get {
                return ResourceManager.GetString("information_deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Informationen blev gemt.
        /// </summary>
        public static string information_saved {
            get {
                return ResourceManager.GetString("information_saved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internetadgang.
        /// </summary>
        public static string internet_access {
            get {
                return ResourceManager.GetString("internet_access", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internetblokering.
        /// </summary>
        public static string internet_block {
            get {
                return ResourceManager.GetString("internet_block", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Praktik information.
        /// </summary>
        public static string internship_information {
            get {
                return ResourceManager.GetString("internship_information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intro.
        /// </summary>
        public static string intro {
            get {
                return ResourceManager.GetString("intro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldig email adresse.
        /// </summary>
        public static string invalid_email_address {
            get {
                return ResourceManager.GetString("invalid_email_address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldigt indtastet.
        /// </summary>
        public static string invalid_entry {
            get {
                return ResourceManager.GetString("invalid_entry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldigt filformat.
        /// </summary>
        public static string invalid_fileformat {
            get {
                return ResourceManager.GetString("invalid_fileformat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldigt fornavn.
        /// </summary>
        public static string invalid_first_name {
            get {
                return ResourceManager.GetString("invalid_first_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldigt efternavn.
        /// </summary>
        public static string invalid_last_name {
            get {
                return ResourceManager.GetString("invalid_last_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Antallet er ikke på listen.
        /// </summary>
        public static string invalid_number_of_users {
            get {
                return ResourceManager.GetString("invalid_number_of_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ugyldigt valg.
        /// </summary>
        public static string invalid_selection {
            get {
                return ResourceManager.GetString("invalid_selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Er adgang til hjemmedrevet tilladt under praktikeksamen.
        /// </summary>
        public static string is_access_to_home_drive_allowed_during_the_exam {
            get {
                return ResourceManager.GetString("is_access_to_home_drive_allowed_during_the_exam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kontakt venligst din skoles IT-support på+45 0000 0000 eller support@helpdesk.example.
        ///
        ///.
        /// </summary>
        public static string is_contact_teacher {
            get {
                return ResourceManager.GetString("is_contact_teacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adgang til internettet tilladt.
        /// </summary>
        public static string is_internet_access_allowed {
            get {
                return ResourceManager.GetString("is_internet_access_allowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Er ikke blokeret.
        /// </summary>
        public static string is_not_blocked {
            get {
                return ResourceManager.GetString("is_not_blocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skolerneets regler.
        /// </summary>
        public static string it_rule {
            get {
                return ResourceManager.GetString("it_rule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skolerneets regler.
        /// </summary>
        public static string it_rules {
            get {
                return ResourceManager.GetString("it_rules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to januar.
        /// </summary>
        public static string january {
            get {
                return ResourceManager.GetString("january", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to juli.
        /// </summary>
        public static string july {
            get {
                return ResourceManager.GetString("july", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to juni.
        /// </summary>
        public static string june {
            get {
                return ResourceManager.GetString("june", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Efternavn.
        /// </summary>
        public static string last_name {
            get {
                return ResourceManager.GetString("last_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sent i dag.
        /// </summary>
        public static string late {
            get {
                return ResourceManager.GetString("late", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sent.
        /// </summary>
        public static string late_attendance {
            get {
                return ResourceManager.GetString("late_attendance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sent.
        /// </summary>
        public static string late_label {
            get {
                return ResourceManager.GetString("late_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Seneste aktiviteter.
        /// </summary>
        public static string latest_activities {
            get {
                return ResourceManager.GetString("latest_activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Seneste karakterer.
        /// </summary>
        public static string latest_grades {
            get {
                return ResourceManager.GetString("latest_grades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lovlig.
        /// </summary>
        public static string legal {
            get {
                return ResourceManager.GetString("legal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lovligt fravær.
        /// </summary>
        public static string legal_absence {
            get {
                return ResourceManager.GetString("legal_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lovlig.
        /// </summary>
        public static string legal_label {
            get {
                return ResourceManager.GetString("legal_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string les {
            get {
                return ResourceManager.GetString("les", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string lesson {
            get {
                return ResourceManager.GetString("lesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning.
        /// </summary>
        public static string lessons {
            get {
                return ResourceManager.GetString("lessons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, hvor du endnu ikke har registreret fremmødet/fraværet .
        /// </summary>
        public static string lessons_for_which_you_still_have_not_registered_absence {
            get {
                return ResourceManager.GetString("lessons_for_which_you_still_have_not_registered_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, som du endnu ikke har godkendt eller afvist (tildelte registrering). Hvis der ikke er taget stilling til registreringen, vil den næste lærer kun modtage en underretning. Den næste lærer tildeles ikke automatisk en evt. lektie, da du stadig er ansvarlig for registreringen. Hvis du har undervisning af enTAS, vil TAS-en modtage en besked om, at du endnu ikke har godkendt registreringen..
        /// </summary>
        public static string lessons_that_you_still_have_not_approved {
            get {
                return ResourceManager.GetString("lessons_that_you_still_have_not_approved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, hvor du er markeret for ulovligt fravær.
        /// </summary>
        public static string lessons_where_you_were_marked_for_illegal_absence {
            get {
                return ResourceManager.GetString("lessons_where_you_were_marked_for_illegal_absence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, hvor du er markeret som &quot;kommet mindre end 5 minutter for sent&quot;.
        /// </summary>
        public static string lessons_where_you_were_marked_for_late_attendance {
            get {
                return ResourceManager.GetString("lessons_where_you_were_marked_for_late_attendance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, hvor du er markeret som &quot;kommet mindre end 5 minutter for sent&quot;.
        /// </summary>
        public static string lessons_where_you_were_marked_for_late_attendance_more_than_5_min {
            get {
                return ResourceManager.GetString("lessons_where_you_were_marked_for_late_attendance_more_than_5_min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning, hvor du er markeret med en form for lovligt fravær (fx &quot;meldt syg&quot;).
        /// </summary>
        public static string lessons_where_you_were_marked_for_legal_absence_eg_registered_sick {
            get {
                return ResourceManager.GetString("lessons_where_you_were_marked_for_legal_absence_eg_registered_sick", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisningen hvor du er markeret som værende til stede. En sen lektion er stadig til stede..
        /// </summary>
        public static string lessons_where_you_were_present {
            get {
                return ResourceManager.GetString("lessons_where_you_were_present", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisningen hvor du er markeret som værende til stede til dags dato. Der tages ikke højde for fremtidig undervisning..
        /// </summary>
        public static string lessons_where_you_were_present_to_date {
            get {
                return ResourceManager.GetString("lessons_where_you_were_present_to_date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undervisning med.
        /// </summary>
        public static string lessons_with {
            get {
                return ResourceManager.GetString("lessons_with", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Niveau.
        /// </summary>
        public static string level {
            get {
                return ResourceManager.GetString("level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Begræns listen med forekommende ord i begivenheden, således at den kun omfatter de afdelinger, der forekommer i begivenheden..
        /// </summary>
        public static string limit_by_departments {
            get {
                return ResourceManager.GetString("limit_by_departments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Liste over links.
        /// </summary>
        public static string link_collection {
            get {
                return ResourceManager.GetString("link_collection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tilføjer valgt URL&apos;s indstilling til URL&apos;en med URL&apos;ens indstilling eller standardindstillingerne til tomme URL&apos;s..
        /// </summary>
        public static string link_collection_add_url_setting_to_template_tooltip {
            get {
                return ResourceManager.GetString("link_collection_add_url_setting_to_template_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tilføjer URL&apos;en med indstillinger i indstillingsfeltet..
        /// </summary>
        public static string link_collection_add_url_to_setting_tooltip {
            get {
                return ResourceManager.GetString("link_collection_add_url_to_setting_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annullér.
        /// </summary>
        public static string link_collection_cancel_button {
            get {
                return ResourceManager.GetString("link_collection_cancel_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opret link.
        /// </summary>
        public static string link_collection_create_button {
            get {
                return ResourceManager.GetString("link_collection_create_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opret nyt link.
        /// </summary>
        public static string link_collection_create_new_url_header {
            get {
                return ResourceManager.GetString("link_collection_create_new_url_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Her kan du oprette en ny URL på samme måde som du ville i en webbrowser. Du kan også indtaste indstillinger, der kan bruges efterhånden, og tilpasse URL&apos;en til et specifikt element.&lt;BR /&gt;For eksempel, hvis du vil oprette et link til nye elever der er tilmeldt skolen, skal du angive the url https://apps.portal.example/students/admin/{student_id}?date={enrollment_date}?mail={email}.
        /// </summary>
        public static string link_collection_create_new_url_helpline {
            get {
                return ResourceManager.GetString("link_collection_create_new_url_helpline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opret nyt URL indstilling.
        /// </summary>
        public static string link_collection_create_new_url_setting_header {
            get {
                return ResourceManager.GetString("link_collection_create_new_url_setting_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For at begrænse, hvilke indstillinger der vises som tomme felter i URL skabelonen, definer indstillingerne her. &lt;br /&gt;For at gøre dette, angiv den URL og den indstilling, som du vil begrænse til denne url.
        /// </summary>
        public static string link_collection_create_new_url_setting_helpline {
            get {
                return ResourceManager.GetString("link_collection_create_new_url_setting_helpline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opretter indstilling til URL&apos;en..
        /// </summary>
        public static string link_collection_create_url_setting_tooltip {
            get {
                return ResourceManager.GetString("link_collection_create_url_setting_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skabelonerne der angiver, hvordan man konstruerer links ud fra de angivne URL’er. Skabelonerne oprettes og redigeres i formularen ovenfor..
        /// </summary>
        public static string link_collection_create_url_tooltip {
            get {
                return ResourceManager.GetString("link_collection_create_url_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slet.
        /// </summary>
        public static string link_collection_delete_button {
            get {
                return ResourceManager.GetString("link_collection_delete_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sletter den valgte URL..
        /// </summary>
        public static string link_collection_delete_url_tooltip {
            get {
                return ResourceManager.GetString("link_collection_delete_url_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redigér.
        /// </summary>
        public static string link_collection_edit_button {
            get {
                return ResourceManager.GetString("link_collection_edit_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redigerer den valgte URL..
        /// </summary>
        public static string link_collection_edit_url_tooltip {
            get {
                return ResourceManager.GetString("link_collection_edit_url_tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fejl.
        /// </summary>
        public static string link_collection_error_header {
            get {
                return ResourceManager.GetString("link_collection_error_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Der opstod en fejl, mens oplysningerne blev indlæst..
        /// </summary>
        public static string link_collection_error_text {
            get {
                return ResourceManager.GetString("link_collection_error_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Du har ikke tilladelse til at få vist skabelonerne..
        /// </summary>
        public static string link_collection_error_text_read {
            get {
                return ResourceManager.GetString("link_collection_error_text_read", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Du har ikke tilladelse til at ændre skabelonerne..
        /// </summary>
        public static string link_collection_error_text_write {
            get {
                return ResourceManager.GetString("link_collection_error_text_write", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hvad du vil gøre.
        /// </summary>
        public static string link_collection_function_panel_header {
            get {
                return ResourceManager.GetString("link_collection_function_panel_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Funktioner.
        /// </summary>
        public static string link_collection_functions_header {
            get {
                return ResourceManager.GetString("link_collection_functions_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link er blevet slettet.
        /// </summary>
        public static string link_collection_link_deleted_header {
            get {
                return ResourceManager.GetString("link_collection_link_deleted_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linket blev slettet..
        /// </summary>
        public static string link_collection_link_deleted_text {
            get {
                return ResourceManager.GetString("link_collection_link_deleted_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beskrivelse.
        /// </summary>
        public static string link_collection_link_header_description_label {
            get {
                return ResourceManager.GetString("link_collection_link_header_description_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to URL.
        /// </summary>
        public static string link_collection_link_path_label {
            get {
                return ResourceManager.GetString("link_collection_link_path_label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linket blev ændret.
        /// </summary>
        public static string link_collection_link_removed_header {
            get {
                return ResourceManager.GetString("link_collection_link_removed_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pladsen til dette link blev fjernet..
        /// </summary>
        public static string link_collection_link_removed_text {
            get {
                return ResourceManager.GetString("link_collection_link_removed_text", resourceCulture);
            }
        }
    }
}
