namespace VinMobileA.Views.Common
{
	/// <summary>
	/// The customer fields the conflict resolver compares.
	/// </summary>
	public enum CustomerField
	{
		FirstName,
		LastName,
		Address,
		City,
		State,
		PostalCode,
		CompanyName,
		EvePhone,
		DayPhone,
		CellPhone,
		Email,
		EmailAlt
	}
}
