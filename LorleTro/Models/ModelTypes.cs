namespace LorleTro.Models
{
    /// <summary>
    /// What CustomerBase.ApplyTo copies between customer records.
    /// </summary>
    public interface ICustomer
    {
        int GlobalCustomerID { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string CompanyName { get; set; }
        string EvePhone { get; set; }
        string DayPhone { get; set; }
        string CellPhone { get; set; }
        string Email { get; set; }
        string EmailAlt { get; set; }
        string Address { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }
    }

    /// <summary>
    /// Mapped from the text of Customer.LeadStatusTypeName.
    /// </summary>
    public enum LeadStatusType
    {
        Active,
        Sold,
        Lost,
        Bad,
        Complete,
        Planned,
    }

    /// <summary>
    /// Direction of a logged call; Outgoing and Incoming are the notification paths' names.
    /// </summary>
    public enum CallType
    {
        Outbound,
        Inbound,
        Outgoing = Outbound,
        Incoming = Inbound,
    }

    /// <summary>
    /// Server task-type ids (VinTask.GlobalCustomerTaskTypeID), the id space of TASK_TYPE.
    /// </summary>
    public enum VinNotificationTaskType
    {
        Other = 6,
        Email = 2,
        Phone = 1,
        SummaryEmail = 4,
        Appointment = 5,
    }

    public class ShowroomVisit
    {
        /// <summary>
        /// Null while the visit is still open.
        /// </summary>
        public int? VisitResultID { get; set; }
    }

    public class AutoLead
    {
        /// <summary>
        /// Server ids of AutoLeadNotesAndHistory.MessageProperty.
        /// </summary>
        public enum MessagePropertyTypes
        {
            Note = 1,
            OutboundEmail = 2,
            OutboundText = 3,
        }
    }

    public class OutboundMessage
    {
        /// <summary>
        /// Server ids of AutoLeadNotesAndHistory.MessageType.
        /// </summary>
        public enum MessageTypes
        {
            Note = 14,
            Email = 15,
            InboundEmail = 1,
        }
    }
}
