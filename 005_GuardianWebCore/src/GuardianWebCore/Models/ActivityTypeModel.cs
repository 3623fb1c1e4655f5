/*
 * Holds a single activity-type string for binding.
 */
namespace GuardianWebCore.Models
{
    public class ActivityTypeModel
    {
        public string ActivityType { get; set; }
    }
}
