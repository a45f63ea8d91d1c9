namespace LorleTro.Enums
{
    /// <summary>
    /// Positions of the dashboard date list; the server's period is the value plus one.
    /// </summary>
    public enum DASHBOARD_DATES
    {
        DB_TODAY = 0,
        TODAY = DB_TODAY,
        DB_YESTERDAY = 1,
        DB_WEEK_TO_DAY = 2,
        DB_LAST7 = 3,
        DB_MONTH_TODATE = 4,
        DB_LAST_MONTH = 5,
        DB_LAST_YEAR = 6,
    }

    /// <summary>
    /// Dashboard tile tags. Report screens index their titles and URLs by block: 0-5 appointments,
    /// 6-9 leads, 10-14 activity, 17-22 showroom. The tile names are aliases inside those blocks.
    /// </summary>
    public enum DASHBOARD_REPORTS
    {
        AT_APPTS_ARRIVED = 0,
        AT_APPTS_SOLD = 1,
        AT_APPTS_SET = 2,
        AT_APPTS_UNLOAD = 3,
        AT_APPTS_SHOWROOM = 4,
        AT_APPTS_CONFIRMED = 5,

        INTERNET_LEADS = 6,
        PHONE_LEADS = 7,
        WALK_IN_LEADS = 8,
        ATTEMPTED_LEADS = 9,
        NEW_LEADS = INTERNET_LEADS,
        HOT_LEADS = PHONE_LEADS,
        VIEWED_LEADS = WALK_IN_LEADS,
        TOTAL_LEADS = ATTEMPTED_LEADS,

        INBOUND_PHONE = 10,
        TOTAL_IN_CALLS = INBOUND_PHONE,
        OUTBOUND_PHONE = 11,
        TOTAL_IN_EMAILS = 12,
        EMAIL_LEAD = TOTAL_IN_EMAILS,
        APPTS_SCHEDULED = INBOUND_PHONE,
        APPTS_PENDED = OUTBOUND_PHONE,
        APPTS_COMPLETE = TOTAL_IN_EMAILS,
        APPTS_MISSED = 13,
        APPTS_CANCELLED = 14,

        SHOWROOM_SOLD = 17,
        SHOWROOM_DESKED = 18,
        TOTAL_DESKED_CUSTOMERS = SHOWROOM_DESKED,
        SHOWROOM_DEMOS = 19,
        SHOWROOM_MGRTOS = 20,
        SHOWROOM_WRITEUPS = 21,
        SHOWROOM_VISITS = 22,
        GROSS_PROFIT = SHOWROOM_SOLD,
        NEW_UNITS = SHOWROOM_DESKED,
        PREOWNED_UNITS = SHOWROOM_DEMOS,
        SERIES_NEW = SHOWROOM_MGRTOS,
        SERIES_USED = SHOWROOM_WRITEUPS,
        TOTAL_PERF = SHOWROOM_VISITS,
    }

    /// <summary>
    /// Server lead-type ids. The upper-case names of the leads report and Call/Email are aliases.
    /// </summary>
    public enum LEAD_TYPE
    {
        ALL = -1,
        Internet = 1,
        WalkIn = 2,
        Phone = 3,
        Import = 4,
        UpgradeDealer = 5,
        AddNewCar = 6,
        PartsOrder = 7,
        AddNewCarService = 8,
        Service = 9,
        WebsiteChat = 10,
        Wholsale = 11,
        Referral = 12,
        PreviousCustomer = 13,
        Text = 14,
        INTERNET = Internet,
        DROPIN = WalkIn,
        CALLIN = Phone,
        Call = Phone,
        Email = Internet,
    }

    /// <summary>
    /// The first four index the server lookup URLs; the vehicle lookups pair upper and mixed case.
    /// </summary>
    public enum LOOKUP_TYPE
    {
        LEADSOURCES = 0,
        LEADTYPES = 1,
        APPOINTMENT_TYPE = 2,
        AppointmentType = APPOINTMENT_TYPE,
        STATE = 3,
        Year = 4, YEAR = Year,
        Make = 5, MAKE = Make,
        Model = 6, MODEL = Model,
        Trim = 7, MODEL_TRIM = Trim,
        ExteriorColor = 8, COLOR = ExteriorColor, Color = ExteriorColor,
        InteriorColor = 9, INTERIOR = InteriorColor, Interior = InteriorColor,
        Engine = 10, ENGINE = Engine,
        Transmission = 11, TRANSMISSION = Transmission,
        DriveType = 12, DRIVETYPE = DriveType,
        BodyStyle = 13, BODYSTYLE = BodyStyle,
        Doors = 14, DOORS = Doors,
    }

    public enum APPOINTMENT_STATUS
    {
        CONFIRM = 0,
        COMPLETE = 1,
        CANCEL = 2,
        MISSED = 3,
    }

    /// <summary>
    /// Server task-type ids (GlobalCustomerTaskTypeID).
    /// </summary>
    public enum TASK_TYPE
    {
        GENERAL_TASK = 6,
        GENERIC = GENERAL_TASK,
        ALERT = 3,
        EMAIL = 2,
        PHONE = 1,
        OUTGOING_CALL = PHONE,
    }

    /// <summary>
    /// Server message-property ids of the notes and history rows.
    /// </summary>
    public enum ActivitiesFilterWork
    {
        AutoLead_Communication_ClosingCommentsOrMessage = 1,
        AutoLead_Communication_CustomerContacted_By_EMail_OutBound = 2,
    }
}
