/*
 * Selects the Adjust sandbox or production environment; Sandbox is 0.
 */
namespace com.adjust.sdk {
    public enum AdjustEnvironment {
        Sandbox,
        Production
    }
}
