namespace MyExams.Controls
{
    /// <summary>
    /// A menu button whose text starts at its left edge.
    /// </summary>
    public class LeftAlignedButton : Button
    {
    }
}
