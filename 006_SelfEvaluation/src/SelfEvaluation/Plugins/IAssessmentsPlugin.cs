/*
 * Declares lookups of one user's assessment of a response and of the assessments a user may see.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface IAssessmentsPlugin {
        Assessment GetAssessmentOfResponseFromUser(Response response, User user);
        List<Assessment> GetAssessmentsVisibleByUser(Response response, User user);
    }
}
