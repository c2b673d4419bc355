namespace com.quadazo.apptoolkit.shared.json.stream
{
	/// <summary>
	/// Reads JSON from a string held in memory.
	/// </summary>
	public sealed class NonBufferedJsonReader : DefaultJsonReader
	{
		public NonBufferedJsonReader(string json) : base(new com.quadazo.apptoolkit.shared.io.StringReader(json))
		{
		}
	}
}
