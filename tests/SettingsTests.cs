/*
 * Checks the registry store of named IDs. CleanRegistry empties the settings key and the
 * constructor creates the IDs key, so each test starts with no IDs. The tests cover listing and
 * deleting IDs, renaming an ID, the fallback when the current ID has gone, and how blank names and
 * empty values count.
 */
using System.Collections.Generic;
using prileno.vSAL.vOTPRegistry;
using Xunit;

namespace vIDGeneretorApp.Tests
{
    public class SettingsTests : CleanRegistry
    {
        public SettingsTests()
        {
            Settings.CreateIdsKey();
        }

        [Fact]
        public void SavedIdsAreListedWithoutEmptyValuesAndCanBeDeleted()
        {
            Settings.SaveId("Work", "AB12");
            Settings.SaveId("Home", "CD34");
            // An ID saved with an empty value is left out of GetIds and does not count as
            // existing.
            Settings.SaveId("Blank", "");

            Assert.Equal(new Dictionary<string, string> { { "Work", "AB12" }, { "Home", "CD34" } }, Settings.GetIds());
            Assert.False(Settings.DoesIdExist("Blank"));

            Settings.DeleteId("Work");
            Assert.False(Settings.DoesIdExist("Work"));
            Assert.Equal("CD34", Settings.GetIdValue("Home"));
        }

        [Fact]
        public void RenameMovesTheValueAndMakesTheNewNameCurrent()
        {
            Settings.SaveId("Old", "AB12");
            // The four-argument overload renames an ID: it removes the old name, saves the value
            // under the new one and, with true, makes the new name current.
            Settings.SaveId("Old", "New", "AB12", true);

            Assert.False(Settings.DoesIdExist("Old"));
            Assert.Equal("New", Settings.GetCurrentId());
            Assert.Equal("AB12", Settings.GetCurrentIdValue());
        }

        [Fact]
        public void AMissingCurrentIdIsReplacedByDefaultFirst()
        {
            // With no IDs at all, repairing can pick nothing, so it reports false even when asked
            // to repair.
            Assert.False(Settings.DoesCurrentIdStillExist(true));
            Assert.True(Settings.IdsEmpty());

            Settings.SaveId("Alpha", "AB12");
            Settings.SaveId("Default", "CD34");
            Settings.SetCurrentId("Gone");
            // With false the method only reports: the current ID stays "Gone".
            Assert.False(Settings.DoesCurrentIdStillExist(false));
            Assert.Equal("Gone", Settings.GetCurrentId());

            // With true the missing current ID is replaced by "Default", although "Alpha" was
            // saved first.
            Assert.True(Settings.DoesCurrentIdStillExist(true));
            Assert.Equal("Default", Settings.GetCurrentId());
        }

        [Fact]
        public void ABlankIdNameCountsAsTaken()
        {
            // A name made only of whitespace counts as taken, so it can never be saved as a new
            // ID.
            Assert.True(Settings.DoesIdExist("  "));
            Assert.False(Settings.DoesIdExist("Work"));
        }
    }
}
