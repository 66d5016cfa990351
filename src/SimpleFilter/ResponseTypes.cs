namespace SimpleFilter
{
	/// <summary>
	/// The Content-Type choices of the Filters tab, in the order of its
	/// list; the selected index is stored in FiltersObject.iResponseType.
	/// </summary>
	internal enum ResponseTypes
	{
		ShowAll,
		HideNonImages,
		HideNonHTML,
		HideNonCSS,
		HideNonScript,
		HideNonXML,
		HideNonJSON,
		HideImages
	}
}
