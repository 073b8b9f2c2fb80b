namespace Ixtelin.DCS
{
	/// <summary>
	/// The client's identity and the addresses of the servers DataCaptureService talks to. No
	/// address is fixed here: the caller sets each one.
	/// </summary>
	public class AppConfig
	{
		/// <summary>
		/// Sent as client_id when signing in and written into every file as ixtelin.pid.
		/// </summary>
		public string ClientId { get; set; }

		/// <summary>
		/// The sign-in service's token endpoint.
		/// </summary>
		public string OAuthUrl { get; set; }

		/// <summary>
		/// The upload service that hands out upload blocks.
		/// </summary>
		public string UploadUrl { get; set; }

		/// <summary>
		/// The service that answers the caller's external IP address.
		/// </summary>
		public string IPUrl { get; set; }
	}
}
