/*
 * Enumerations for the form entry search: how a field takes input, which text or date comparison a
 * criterion applies, how results are delivered, what stage a search is in, and which suffixes tell
 * control names apart.
 */
namespace EPiServerXFormSearchGadget.Models
{
	public enum InputType
	{
		FreeText,
		SingleSelection,
		MultiSelection,
		DateRange
	}

	public enum SearchRequirement
	{
		None,
		Equals,
		NotEquals,
		Contains,
		NotContains,
		StartsWith,
		NotStartsWith,
		EndsWith,
		NotEndsWith,
		DateEquals,
		DateNotEquals,
		DateGreaterThan,
		DateLessThan,
		DateBetween,
		DateNotBetween
	}

	public enum SearchState
	{
		NotSearching,
		CountOnly,
		CountAndResults,
		DownloadingFile
	}

	public enum SearchResultOption
	{
		ShowResults,
		ShowCountOnly,
		CreateCsv,
		CreateXml
	}

	public enum ControlNameQualifier
	{
		Input,
		Input2,
		SearchRequirement,
		Display
	}
}
