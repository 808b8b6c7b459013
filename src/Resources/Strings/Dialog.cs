/*
 * Fixed text for dialogs, kept as compile-time constants.
 */
namespace MyExams.Resources.Strings
{
    public static class Dialog
    {
        public const string Labels = "Show qualifications";
    }
}
