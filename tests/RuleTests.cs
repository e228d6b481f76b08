/*
 * Checks the gadget's helper rules outside a request: how control names are encoded, how
 * requirement codes map to requirements, which requirements each input type offers, and the field
 * list built from a form definition. Only the last needs the stores, so it creates a Host to reset
 * and fill them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServerXFormSearchGadget.Models;
using Xunit;

namespace EPiServerXFormSearchGadget.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ControlNamesDecodeToWhatGeneratedThem()
        {
            string baseName;
            int index;

            // A name round-trips through generate and decode, and with no index given, decoding
            // yields 0.
            Assert.Equal(ControlNameQualifier.Input2, SearchInputHelper.DecodeControlName(
                SearchInputHelper.GenerateControlName("email", ControlNameQualifier.Input2, 3), out baseName, out index));
            Assert.Equal("email", baseName);
            Assert.Equal(3, index);
            Assert.Equal(ControlNameQualifier.SearchRequirement, SearchInputHelper.DecodeControlName(
                SearchInputHelper.GenerateControlName("Meta_UserName", ControlNameQualifier.SearchRequirement), out baseName, out index));
            Assert.Equal("Meta_UserName", baseName);
            Assert.Equal(0, index);
            // A name without the _#_ separator throws InvalidOperationException, while an unknown
            // qualifier after the separator throws ArgumentException.
            Assert.Throws<InvalidOperationException>(() => SearchInputHelper.DecodeControlName("email", out baseName, out index));
            Assert.Throws<ArgumentException>(() => SearchInputHelper.DecodeControlName("email_#_Output", out baseName, out index));
        }

        [Fact]
        public void RequirementCodesMapToRequirements()
        {
            // The empty code and an unknown code such as X both map to None.
            var codes = new Dictionary<string, SearchRequirement> {
                { "=", SearchRequirement.Equals }, { "!=", SearchRequirement.NotEquals },
                { "C", SearchRequirement.Contains }, { "!C", SearchRequirement.NotContains },
                { "S", SearchRequirement.StartsWith }, { "!S", SearchRequirement.NotStartsWith },
                { "E", SearchRequirement.EndsWith }, { "!E", SearchRequirement.NotEndsWith },
                { "D=", SearchRequirement.DateEquals }, { "D!=", SearchRequirement.DateNotEquals },
                { "D<", SearchRequirement.DateLessThan }, { "D>", SearchRequirement.DateGreaterThan },
                { "D><", SearchRequirement.DateBetween }, { "D<>", SearchRequirement.DateNotBetween },
                { "", SearchRequirement.None }, { "X", SearchRequirement.None } };

            Assert.Equal(codes.Values, codes.Keys.Select(SearchInputHelper.GetSearchRequirement));
        }

        [Theory]
        [InlineData(InputType.FreeText, ",=,!=,C,!C,S,!S,E,!E")]
        [InlineData(InputType.SingleSelection, ",=,!=")]
        [InlineData(InputType.MultiSelection, ",C,!C")]
        [InlineData(InputType.DateRange, ",D<,D>,D=,D!=,D><,D<>")]
        public void EachInputTypeOffersItsRequirements(InputType inputType, string codes)
        {
            // Each list starts with an (any) item whose value is empty, then the codes for that
            // type. The date codes list less-than and greater-than ahead of equals.
            var items = SearchInputHelper.GenerateSeachRequirementListItems(inputType).ToList();

            Assert.Equal(codes, string.Join(",", items.Select(item => item.Value)));
            Assert.Equal("(any)", items[0].Text);
        }

        [Fact]
        public void FormFieldsTakeTheirTypesAndLabelsFromTheControls()
        {
            // Only resets and fills the static stores, which XFormHelper reads.
            new Host();
            var fields = XFormHelper.GetFormFields(Forms.ContactId);

            // Besides the four instance fields, the list adds Meta_DatePosted as a date range and
            // Meta_UserName as free text. A control's label gives the field's label, while
            // message, whose textarea has no label, keeps its field name. Select1 becomes single
            // selection and select becomes multiple selection.
            Assert.Equal("FreeText FreeText SingleSelection MultiSelection DateRange FreeText", string.Join(" ", fields.Select(field => field.InputType)));
            Assert.Equal(new[] { "Name", "message", "Colour", "Topics", "Date posted", "User name" }, fields.Select(field => field.Label));
            Assert.Equal(new Dictionary<string, string> { { "News", "news" }, { "Events", "events" } }, fields[3].OptionPairs);
        }
    }
}
