using System;
using ELDANOR.Common;

namespace ELDANOR.Data.Models.Lending
{
    /// <summary>An item lent to a user (from the school's own lending or the library system, LendingType), as the lending page lists it.</summary>
    public class LendingItem
    {
        public string Title { get; set; } = "";
        public LendingType LendingType { get; set; }
        public DateTime LendingDate { get; set; }
        public DateTime? ReturnDate { get; set; }
        /// <summary>Whether the lender has called the item back before its return date.</summary>
        public bool Recalled { get; set; }
    }
}
