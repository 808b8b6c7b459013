using CommunityToolkit.Mvvm.Messaging.Messages;
using MyExams.Models.Entities;

namespace MyExams.Messages
{
    /// <summary>
    /// Sent by the timetable's help popup when the user picks an exam to look up.
    /// </summary>
    public class LookupExamDetailsMessage : ValueChangedMessage<Exam>
    {
        public LookupExamDetailsMessage(Exam value) : base(value)
        {
        }
    }
}
