/*
 * Describes a form object placed in an evaluation, with an id, type, key, position and a Clone
 * method.
 */
using Microsoft.Data.SqlClient;
using System.Web.UI;

namespace SelfEvaluation.Domain.Entities.FormObjects {
    public interface IFormObject {
        int Id { get; set; }
        Evaluation Evaluation { get; set; }
        string ObjectType { get; set; }
        string ObjectKey { get; set; }
        int Position { get; set; }
        IFormObject Clone();
    }
}
