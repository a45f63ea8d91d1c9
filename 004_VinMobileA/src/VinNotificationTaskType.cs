namespace VinMobileA
{
	/// <summary>
	/// Server task-type ids (VinTask.GlobalCustomerTaskTypeID), the same ids as TASK_TYPE.
	/// </summary>
	public enum VinNotificationTaskType
	{
		Other = 1,
		Email = 3,
		Phone = 4,
		Appointment = 5,
		SummaryEmail = 6
	}
}
