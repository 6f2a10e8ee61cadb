/*
 * Why a binding was rejected; None, 0, means no rejection.
 */
namespace InControl
{
    public enum BindingSourceRejectionType
    {
        None = 0,
        DuplicateBindingOnAction = 1,
        DuplicateBindingOnActionSet = 2,
    }
}
