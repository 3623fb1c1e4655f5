using System;

namespace FenvoRo.Scrive.Models
{
    /// <summary>A transaction the Scrive eID hub started: its id and the address the user is sent to.</summary>
    public class NewTransaction
    {
        public Guid Id { get; set; }
        public string AccessUrl { get; set; }
    }
}
