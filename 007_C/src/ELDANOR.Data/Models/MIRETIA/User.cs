using System;
using System.Collections.Generic;

namespace ELDANOR.Data.Models.MIRETIA
{
    /// <summary>A parking permit user as the MIRETIA service reads and writes it (JSON).</summary>
    public class User
    {
        public int id { get; set; }
        public string ident { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public DateTime validFrom { get; set; }
        public DateTime validTo { get; set; }
        public int groupId { get; set; }
        public List<string> plates { get; set; }
    }

    /// <summary>The error body the MIRETIA service answers with.</summary>
    public class Errors
    {
        public ELDANOR.Common.MIRETIA.ErrorCodes ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
