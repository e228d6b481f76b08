/*
 * Represents one search criterion as a form field name, the requirement to apply, and two input
 * values.
 */
using EPiServerXFormSearchGadget.Models;

namespace EPiServerXFormSearchGadget.Controllers
{
	internal class SearchCriterion
	{
		public SearchRequirement Requirement;
		public string FieldName;
		public string Input;
		public string Input2;
	}
}
