/*
 * Declares created and updated timestamps, each paired with a By string.
 */
using System;

namespace SelfEvaluation.Helpers {
    interface IHaveAuditInformation {
        DateTime CreatedAt { get; set; }
        string CreatedBy { get; set; }
        DateTime UpdatedAt { get; set; }
        string UpdatedBy { get; set; }
    }
}
