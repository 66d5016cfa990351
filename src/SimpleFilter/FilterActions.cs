namespace SimpleFilter
{
	/// <summary>
	/// An enumeration of actions that can be carried out
	/// by a filter rule.
	/// </summary>
	internal enum FilterActions
	{
		/// <summary>
		/// Listed first, so zero and default values mean no action.
		/// </summary>
		None,
		Hide,
		ShowOnly,
		Flag
	}
}
