namespace PellaRel
{
	/// <summary>
	/// Names of the messages sent through the MessagingService.
	/// </summary>
	public static class Messages
	{
		public const string ReloadFavorites = "reload_favorites";
	}
}
