/*
 * Declares a form object view that has a mode and receives its form object.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Forms.Partials {
    interface IFormObjectView {
        FormObjectMode Mode { get; set; }
        void SetFormObject(IFormObject formObject);
    }
}
