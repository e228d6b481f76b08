/*
 * Builds and parses the composite names of search input controls, and maps the condition codes of
 * their drop-downs to SearchRequirement values. A name joins a base name, a qualifier and an
 * optional index with a fixed separator, so DecodeControlName can recover the parts that
 * GenerateControlName wrote. GenerateSeachRequirementListItems offers only the codes that fit each
 * InputType. GetSearchRequirement turns a posted code back into the enum, and any unknown code
 * means no condition.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace EPiServerXFormSearchGadget.Models
{
    public static class SearchInputHelper
    {
        /// <summary>
        /// Separator between the name parts; a base name that itself contains it splits into extra
        /// parts and decodes wrongly.
        /// </summary>
        private const string Delimeter = "_#_";

        /// <summary>
        /// Joins the base name and the qualifier's enum name, e.g. "Email" with a qualifier named X
        /// gives "Email_#_X".
        /// </summary>
        public static string GenerateControlName(string baseName, ControlNameQualifier qualifier) {
            return baseName + Delimeter + qualifier.ToString();
        }

        /// <summary>
        /// Appends the index as a third part, e.g. "Email_#_X_#_2", so several controls can share a
        /// base name and qualifier.
        /// </summary>
        public static string GenerateControlName(string baseName, ControlNameQualifier qualifier, int index) {
            return GenerateControlName(baseName, qualifier) + Delimeter + index.ToString();
        }

        /// <summary>
        /// Reverses GenerateControlName: part one is the base name, part two the qualifier and an
        /// optional part three the index, which is 0 when absent; any further parts are ignored.
        /// </summary>
        public static ControlNameQualifier DecodeControlName(string controlName, out string baseName, out int index) {
            var parts = controlName.Split(new string[] { Delimeter }, StringSplitOptions.None);

            // A name without the separator cannot carry a qualifier, so it is rejected.
            if (parts.Length < 2) {
                throw new InvalidOperationException("controlName is not a valid qualified name");
            }

            baseName = parts[0];

            if (parts.Length > 2) {
                // Throws FormatException if the third part is not an integer.
                index = Int32.Parse(parts[2]);
            }
            else {
                index = 0;
            }

            // Enum.Parse is case-sensitive here and throws ArgumentException when the second part
            // is not a qualifier name.
            return (ControlNameQualifier)Enum.Parse(typeof(ControlNameQualifier), parts[1]);
        }

        /// <summary>
        /// Every list starts with an empty-valued entry that GetSearchRequirement maps to None; an
        /// InputType without a case gets only that entry.
        /// </summary>
        public static IEnumerable<SelectListItem> GenerateSeachRequirementListItems(InputType inputType) {
            var items = new List<SelectListItem>() { 
                new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/none"), Value = "" } };

            switch (inputType) {
                case InputType.FreeText:
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/equals"), Value = "=" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notequals"), Value = "!=" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/contains"), Value = "C" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notcontains"), Value = "!C" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/startswith"), Value = "S" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notstartswith"), Value = "!S" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/endswith"), Value = "E" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notendswith"), Value = "!E" });
                    break;

                case InputType.SingleSelection:
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/selected"), Value = "=" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notselected"), Value = "!=" });
                    break;

                // Multi-selection values are matched by containment, so selected and not selected
                // reuse the Contains codes, while single selection uses the equality codes.
                case InputType.MultiSelection:
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/selected"), Value = "C" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notselected"), Value = "!C" });
                    break;

                case InputType.DateRange:
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/before"), Value = "D<" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/after"), Value = "D>" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/on"), Value = "D=" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/noton"), Value = "D!=" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/between"), Value = "D><" });
                    items.Add(new SelectListItem() { Text = LanguageHelper.Translate("/xformsearchgadget/searchInput/requirement/notbetween"), Value = "D<>" });
                    break;
            }

            return items;
        }

        /// <summary>
        /// Inverse of the codes emitted above; the date codes carry a D prefix so they never
        /// collide with the text codes.
        /// </summary>
        public static SearchRequirement GetSearchRequirement(string value) {
            switch (value) {
                case "=":
                    return SearchRequirement.Equals;
                case "!=":
                    return SearchRequirement.NotEquals;
                case "C":
                    return SearchRequirement.Contains;
                case "!C":
                    return SearchRequirement.NotContains;
                case "S":
                    return SearchRequirement.StartsWith;
                case "!S":
                    return SearchRequirement.NotStartsWith;
                case "E":
                    return SearchRequirement.EndsWith;
                case "!E":
                    return SearchRequirement.NotEndsWith;
                case "D=":
                    return SearchRequirement.DateEquals;
                case "D!=":
                    return SearchRequirement.DateNotEquals;
                case "D<":
                    return SearchRequirement.DateLessThan;
                case "D>":
                    return SearchRequirement.DateGreaterThan;
                case "D><":
                    return SearchRequirement.DateBetween;
                case "D<>":
                    return SearchRequirement.DateNotBetween;
                // The empty "none" code, null and any unlisted code all fall through to None.
                default:
                    return SearchRequirement.None;
            }
        }
    }
}
