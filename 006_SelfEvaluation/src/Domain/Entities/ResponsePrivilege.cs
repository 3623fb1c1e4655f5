/*
 * Lists the privileges a user can hold on a response: view, edit, comment, assess, move between
 * steps, manage CV and reopen.
 */
namespace SelfEvaluation.Domain.Entities {
    public enum ResponsePrivilege {
        View,
        Edit,
        CommentDownward,
        CommentUpward,
        ViewDownwardComments,
        ViewUpwardComments,
        Assess,
        ViewAssessments,
        MoveNext,
        MovePrevious,
        ManageCurriculumVitae,
        Reopen
    }
}
