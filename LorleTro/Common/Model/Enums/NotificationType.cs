namespace LorleTro.Common.Model.Enums
{
    /// <summary>
    /// Server push alert types ("rtid").
    /// </summary>
    public enum NotificationType
    {
        Lead = 1,
        LeadEmail = Lead,
        Sms = 2,
        Message = Sms,
        AutoCalling = 3,
        Call = AutoCalling,
    }
}
