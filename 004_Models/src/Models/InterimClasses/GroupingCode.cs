namespace GuardianMVC.Models
{
    /// <summary>A grouping (municipal) code a guardian user is joined to; Automatic when the connection job made the link.</summary>
    public class GroupingCode
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Automatic { get; set; }
    }
}
