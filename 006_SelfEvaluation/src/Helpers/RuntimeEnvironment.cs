/*
 * Lists the runtime environments: development, testing and production.
 */
namespace SelfEvaluation.Helpers {
    public enum RuntimeEnvironment {
        Development,
        Testing,
        Production
    }
}
