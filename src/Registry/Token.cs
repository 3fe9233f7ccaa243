namespace Registry
{
	/// <summary>
	/// Owner of a record in the native layout RecordLayout.
	/// </summary>
	internal struct Token
	{
	}
}
