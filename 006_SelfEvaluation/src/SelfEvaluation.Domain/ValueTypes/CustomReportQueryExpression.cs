/*
 * Holds one condition of a custom report query as plain settable data: brackets around it, what it
 * targets, a comparison operator, typed value slots and a boolean operator. No logic is attached,
 * and FieldIds starts null because nothing initializes it.
 */
using System;
using System.Collections.Generic;

namespace SelfEvaluation.Domain.ValueTypes
{
    public class CustomReportQueryExpression
    {
        public bool OpenBracket { get; set; }
        public string Scope { get; set; }
        public int? FormObjectId { get; set; }
        public List<int> FieldIds { get; set; }
        public string UserField { get; set; }
        public string ComparisonOperator { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public int? ChoiceId { get; set; }
        public string StringValue { get; set; }
        public DateTime? DateTimeValue { get; set; }
        public bool CloseBracket { get; set; }
        public string BooleanOperator { get; set; }        
    }
}
