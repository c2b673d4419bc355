namespace AlraTec {
	/// <summary>
	/// A device the companion reports in its pdsyncDeviceList message.
	/// </summary>
	internal sealed class PdsyncDeviceEntry {
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Parameters { get; set; }
	}
}
