/*
 * Holds a table column's id and title.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class TableObjectColumn
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
