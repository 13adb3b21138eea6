namespace PellaRel
{
	/// <summary>
	/// The view model for displaying a traffic incident.
	/// </summary>
	class IncidentViewModel : MyViewModel
	{
		/// <summary>
		/// Show the details for the current incident.
		/// </summary>
		Incident incident;
		public Incident Incident
		{
			get { return incident; }
			set { SetProperty(ref incident, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PellaRel.IncidentViewModel"/> class.
		/// </summary>
		/// <param name="incident">The incident to display the details for.</param>
		public IncidentViewModel(Incident incident)
		{
			Incident = incident;
		}
	}
}
