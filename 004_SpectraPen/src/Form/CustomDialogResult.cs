/*
 * Dialog answers: Yes, No and Cancel, plus NoToAll.
 */
namespace SpectraPen.Form
{
    public enum CustomDialogResult
    {
        Yes,
        No,
        Cancel,
        NoToAll
    }
}
