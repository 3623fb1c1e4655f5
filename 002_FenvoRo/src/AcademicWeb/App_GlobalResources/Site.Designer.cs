namespace FenvoRo.App_GlobalResources {
    public partial class Site {
        
        public static string your_page {
            get {
                return ResourceManager.GetString("your_page", resourceCulture);
            }
        }
        
        public static string your_password_has_now_been_reset {
            get {
                return ResourceManager.GetString("your_password_has_now_been_reset", resourceCulture);
            }
        }
        
        public static string your_registered_absence_past {
            get {
                return ResourceManager.GetString("your_registered_absence_past", resourceCulture);
            }
        }
        
        public static string your_search_did_not_return_any_results {
            get {
                return ResourceManager.GetString("your_search_did_not_return_any_results", resourceCulture);
            }
        }
        
        public static string your_search_returns {
            get {
                return ResourceManager.GetString("your_search_returns", resourceCulture);
            }
        }
        
        public static string your_session_has_expired_due_to_inactivity {
            get {
                return ResourceManager.GetString("your_session_has_expired_due_to_inactivity", resourceCulture);
            }
        }
        
        public static string your_sick_registration_could_not_be_deleted {
            get {
                return ResourceManager.GetString("your_sick_registration_could_not_be_deleted", resourceCulture);
            }
        }
        
        public static string your_sick_registration_did_not_register_correctly {
            get {
                return ResourceManager.GetString("your_sick_registration_did_not_register_correctly", resourceCulture);
            }
        }
        
        public static string your_sick_registration_has_been_changed {
            get {
                return ResourceManager.GetString("your_sick_registration_has_been_changed", resourceCulture);
            }
        }
        
        public static string your_sick_registration_has_been_deleted {
            get {
                return ResourceManager.GetString("your_sick_registration_has_been_deleted", resourceCulture);
            }
        }
        
        public static string your_students {
            get {
                return ResourceManager.GetString("your_students", resourceCulture);
            }
        }
        
        public static string your_timetable_for {
            get {
                return ResourceManager.GetString("your_timetable_for", resourceCulture);
            }
        }
        
        public static string your_well_registration_did_not_register_correctly {
            get {
                return ResourceManager.GetString("your_well_registration_did_not_register_correctly", resourceCulture);
            }
        }
    }
}
