/*
 * Tests SortSettings apart from any sorting: a save/load round trip through xml, validation of
 * extraction-field sorts, copy/paste of a formatter through the shared FieldFormattersCollection,
 * and finding and replacing formatter ids. Fields are built with SorterTests.Field, and
 * PadFormatter comes from SorterTests.cs.
 */
using CEActSort.Settings;
using CEActValidation.Settings.FieldFormatters;
using CECommon.Settings;
using System;
using System.Xml;
using Xunit;

namespace CEActSort.Tests
{
    public class SortSettingsTests
    {
        [Fact]
        public void SaveToXml_LoadFromXml_BringsEverySettingBack()
        {
            var formatterId = Guid.NewGuid();
            var settings = new SortSettings() { UnsortedLocation = UnsortedLocations.Before, ParentLevel = 2, SortInDirectParent = true };
            settings.Fields.Add(new SortField() { SortType = SortTypes.Origin, SortDirection = SortDirections.Desc, FormatterId = formatterId });
            settings.Fields.Add(SorterTests.Field(SortTypes.ExtractionField, SortDirections.Asc, "Number"));

            var xml = new XmlDocument();
            // The saved element becomes the document root, so DocumentElement hands LoadFromXml
            // the same node SaveToXml built.
            xml.AppendChild(settings.SaveToXml(xml));
            // LoadFromXml returns ISettingsObject, hence the cast back to SortSettings.
            var loaded = new SortSettings().LoadFromXml(xml.DocumentElement, false) as SortSettings;

            Assert.Equal(UnsortedLocations.Before, loaded.UnsortedLocation);
            Assert.Equal(2, loaded.ParentLevel);
            Assert.True(loaded.SortInDirectParent);
            Assert.Equal(2, loaded.Fields.Count);
            Assert.Equal(SortTypes.Origin, loaded.Fields[0].SortType);
            Assert.Equal(SortDirections.Desc, loaded.Fields[0].SortDirection);
            Assert.Equal(formatterId, loaded.Fields[0].FormatterId);
            Assert.Equal(SortTypes.ExtractionField, loaded.Fields[1].SortType);
            Assert.Equal("Number", (loaded.Fields[1].SortTypeObject as SortTypeField).ExtractionFieldName);
        }

        [Fact]
        public void Validate_ReportsAnExtractionFieldSortWithoutField()
        {
            var settings = new SortSettings();
            // A name of one space is expected to count as missing, just like an empty name.
            settings.Fields.Add(SorterTests.Field(SortTypes.ExtractionField, SortDirections.Asc, " "));

            // Both the settings and the field's own SortTypeObject are expected to report exactly
            // one finding, and giving the field a name clears both.
            var result = Assert.Single(settings.Validate());
            Assert.Equal(ValidateResult.Weights.Medium, result.Weight);
            Assert.Single(settings.Fields[0].SortTypeObject.Validate());

            (settings.Fields[0].SortTypeObject as SortTypeField).ExtractionFieldName = "Number";
            Assert.Empty(settings.Validate());
            Assert.Empty(settings.Fields[0].SortTypeObject.Validate());
        }

        [Fact]
        public void CopyPaste_PastesTheStoredFormatterUnderANewId()
        {
            var formatter = new PadFormatter();
            // The new formatter has an unset id, so AddItemGlobal gives it a fresh one, and oldId
            // is the id it is registered under.
            FieldFormattersCollection.AddItemGlobal(formatter, false);
            var oldId = formatter.Id;
            var settings = new SortSettings();
            settings.Fields.Add(new SortField() { Formatter = formatter });

            // After StoreItems the field is expected to keep the formatter object itself, so it
            // survives the collection entry for oldId being swapped below.
            settings.StoreItems();

            //the formatter of the same id in the target is another one
            FieldFormattersCollection.ReplaceItemGlobal(new PadFormatter() { Id = oldId });
            Assert.Same(formatter, settings.Fields[0].Formatter);

            // Because oldId is now taken, pasting is expected to register the stored formatter
            // under a new id and point the field at that id.
            settings.UpdateFromStored(RulePasteLogic.DuplicateIfExists);
            Assert.NotEqual(oldId, settings.Fields[0].FormatterId);
            Assert.Same(formatter, FieldFormattersCollection.GetItem(settings.Fields[0].FormatterId));

            // After UnStoreItems the field is expected to look its formatter up by id again, so
            // the entry registered under that id is what it returns.
            settings.UnStoreItems();
            var registered = new PadFormatter() { Id = formatter.Id };
            FieldFormattersCollection.ReplaceItemGlobal(registered);
            Assert.Same(registered, settings.Fields[0].Formatter);
        }

        [Fact]
        public void FormatterIds_AreFoundAndReplaced()
        {
            Guid oldId = Guid.NewGuid(), otherId = Guid.NewGuid(), newId = Guid.NewGuid();
            var settings = new SortSettings();
            settings.Fields.Add(new SortField() { FormatterId = oldId });
            settings.Fields.Add(new SortField() { FormatterId = otherId });
            settings.Fields.Add(new SortField() { FormatterId = oldId });

            Assert.True(settings.HasFormatterId(oldId));
            Assert.False(settings.HasFormatterId(newId));

            // Only fields holding oldId change, here the first and the third; the field with
            // otherId keeps it.
            settings.ReplaceFormatterId(oldId, newId);

            Assert.Equal(new[] { newId, otherId, newId }, settings.Fields.ConvertAll(p => p.FormatterId));
            Assert.False(settings.HasFormatterId(oldId));
        }
    }
}
