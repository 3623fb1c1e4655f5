using System;

namespace ELDANOR.Data.Models
{
    /// <summary>An entry of a choice list kept in the user's session (an exam's home drives, shared folders, printers): its value and text.</summary>
    [Serializable]
    public class LstItem
    {
        public string Value { get; set; } = "";
        public string Text { get; set; } = "";
    }
}
