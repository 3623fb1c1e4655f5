/*
 * Tests one response against a custom report's conditions. The constructor flattens the
 * expressions into tokens, and Matches runs a recursive-descent parser over them (Or over And over
 * Term), so AND binds tighter than OR and brackets group. The current response and token position
 * live in fields, so one instance must not evaluate two responses at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// The custom report's conditions on one response: each expression compares a user field (Scope "User")
    /// or the values of a form object; expressions join with AND/OR, AND first, and group in brackets.
    /// </summary>
    internal class CustomReportQuery
    {
        private readonly List<object> tokens = new List<object>();
        private Response response;
        private int index;

        // the expressions as a token list: "(", an expression, ")", "AND" / "OR"
        public CustomReportQuery(List<CustomReportQueryExpression> expressions)
        {
            for (var i = 0; i < expressions.Count; i++)
            {
                var e = expressions[i];
                if (e.OpenBracket) tokens.Add("(");
                tokens.Add(e);
                if (e.CloseBracket) tokens.Add(")");
                // Each expression but the last adds its operator, and anything but "OR" becomes
                // "AND". Example: A with an open bracket and OR, B with a close bracket and AND,
                // then C gives ( A OR B ) AND C.
                if (i < expressions.Count - 1) tokens.Add(string.Equals(e.BooleanOperator, "OR", StringComparison.OrdinalIgnoreCase) ? "OR" : "AND");
            }
        }

        public bool Matches(Response response)
        {
            this.response = response;
            index = 0;
            // With no expressions every response matches; index restarts at zero on each call.
            return tokens.Count == 0 || Or();
        }

        private bool Or()
        {
            var result = And();
            while (Next("OR"))
            {
                // The non-short-circuit | matters: the right side is always parsed, so index moves
                // past its tokens even when result is already true.
                result = And() | result;
            }
            return result;
        }

        private bool And()
        {
            var result = Term();
            while (Next("AND"))
            {
                // Likewise & always parses the next term.
                result = Term() & result;
            }
            return result;
        }

        private bool Term()
        {
            if (Next("("))
            {
                var inner = Or();
                // The closing bracket is consumed if present; a missing one is tolerated.
                Next(")");
                return inner;
            }
            // Anything other than an opening bracket here must be an expression token.
            return Evaluate((CustomReportQueryExpression)tokens[index++], response);
        }

        private bool Next(string token)
        {
            if (index < tokens.Count && token.Equals(tokens[index] as string))
            {
                index++;
                return true;
            }
            return false;
        }

        private static bool Evaluate(CustomReportQueryExpression e, Response response)
        {
            if (string.Equals(e.Scope, "User", StringComparison.OrdinalIgnoreCase))
            {
                // User scope reads the User property named by UserField through reflection; an
                // unknown name makes the expression false.
                var property = typeof(User).GetProperty(e.UserField ?? string.Empty);
                return property != null && Compare(property.GetValue(response.User, null), e);
            }

            // Otherwise the expression holds if any value of the form object passes, limited to
            // the listed fields when some are given; which expected value is set (choice, bool,
            // int, date, then string) chooses which value is compared.
            return response.ResponseValues
                .Where(v => v.Object != null && v.Object.Id == e.FormObjectId)
                .Where(v => e.FieldIds == null || e.FieldIds.Count == 0 || (v.Field != null && e.FieldIds.Contains(v.Field.Id)))
                .Any(v => e.ChoiceId.HasValue ? Compare(v.Choice != null ? v.Choice.Id : (int?)null, e, e.ChoiceId)
                    : e.BoolValue.HasValue ? Compare(v.BoolValue, e)
                    : e.IntValue.HasValue ? Compare(v.IntValue, e)
                    : e.DateTimeValue.HasValue ? Compare(v.DateTimeValue, e)
                    : Compare(v.StringValue, e));
        }

        private static bool Compare(object actual, CustomReportQueryExpression e, object expected = null)
        {
            // Without an explicit expected value, the first set of BoolValue, IntValue,
            // DateTimeValue and StringValue is used.
            expected = expected ?? (object)e.BoolValue ?? (object)e.IntValue ?? (object)e.DateTimeValue ?? e.StringValue;
            var op = (e.ComparisonOperator ?? "=").Trim().ToLowerInvariant();
            if (op == "contains")
            {
                return actual != null && expected != null && actual.ToString().IndexOf(expected.ToString(), StringComparison.OrdinalIgnoreCase) >= 0;
            }
            if (actual == null || expected == null)
            {
                // A missing actual value equals a missing or empty expected one: null against ""
                // is true for "=" and false for "!="; other operators answer as "=".
                var equal = actual == null && (expected == null || expected as string == string.Empty);
                return op == "!=" || op == "<>" ? !equal : equal;
            }

            int order;
            // If either side is a string the comparison is textual and ignores case; otherwise
            // actual is converted to the expected value's type first.
            if (actual is string || expected is string)
            {
                order = string.Compare(actual.ToString(), expected.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                order = ((IComparable)Convert.ChangeType(actual, expected.GetType())).CompareTo(expected);
            }

            switch (op)
            {
                case "!=":
                case "<>": return order != 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                case ">=": return order >= 0;
                // Unknown operators fall back to equality.
                default: return order == 0;
            }
        }
    }
}
