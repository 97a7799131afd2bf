/*
 * Checks how AddGenie sorts items into the per-kind lists and how SetProperty parses a value: it
 * reports true only when the value is accepted, and a rejected number still keeps its text.
 */
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// AddGenie and SetProperty.
    /// </summary>
    public class CollectTests
    {
        public CollectTests()
        {
            Kinds.DefineAll();
        }

        [Fact]
        public void AddGenie_PlacesEachItemInItsKindsListAndSetPropertyParsesIt()
        {
            var project = new ProjectOneLine("Plant");

            // Identifiers match without regard to case, so cb finds the breaker kind.
            var breaker = project.AddGenie("cb", 12, "P1", "Element12");
            // Values are trimmed first, so ' 7 ' stores 7 as the number and '7' as its text.
            Assert.True(breaker.SetProperty("BkrNum", " 7 "));
            Assert.True(breaker.SetProperty("Equip", "CB7"));
            Assert.False(breaker.SetProperty("SrcBusbarNum", "1a"));
            // An unknown property gives false but is still kept in AllProperties.
            Assert.False(breaker.SetProperty("Rating", "400A"));
            // An undefined kind yields null and adds nothing, so the breaker list below holds only
            // the one breaker.
            Assert.Null(project.AddGenie("NOTDEFINED", 13, "P1", "Element13"));
            project.AddGenie("SRC", 1, "P1", "S");
            project.AddGenie("BUS", 2, "P1", "B");
            project.AddGenie("MTR", 3, "P1", "M");
            project.AddGenie("XFR", 4, "P1", "X");
            project.AddGenie("ATS", 5, "P1", "A");

            var added = Assert.IsType<Breaker>(Assert.Single(project.Breakers));
            Assert.Same(breaker, added);
            Assert.Equal(((short)12, "P1", "Element12"), (added.AN_Number, added.PageName, added.GenieName));
            Assert.Equal((7, "7", "CB7"), (added.BreakerNum, added.BreakerNumString, added.Equipment));
            Assert.Equal((-1, "1a"), (added.SourceBus, added.SourceBusString));
            Assert.Equal("400A", added.AllProperties["Rating"]);
            Assert.Single(project.Sources);
            Assert.Single(project.Busbars);
            Assert.Single(project.Meters);
            Assert.Single(project.Transformers);
            Assert.Single(project.ATSs);
        }

        [Fact]
        public void SetProperty_BadNumberBecomesMinusOneAndKeepsTheText()
        {
            var source = GenieCreator.CreateSourceInstance("SRC");
            source.SetProperty("SrcNum", "4");

            // A bad number replaces the earlier 4 with -1, while the text keeps four, so what was
            // typed is still there to show.
            Assert.False(source.SetProperty("SrcNum", "four"));
            Assert.Equal((-1, "four"), (source.SourceNum, source.SourceNumString));

            var ats = GenieCreator.CreateATSInstance("ATS");
            // Null is read as empty text and gives -1.
            Assert.False(ats.SetProperty("DestBusbarNum", null));
            Assert.Equal((-1, ""), (ats.DestinationBus, ats.DestinationBusString));
        }

        [Fact]
        public void SetProperty_AllowsAnEmptyTransformerSourceButNotAnEmptyBus()
        {
            var transformer = GenieCreator.CreateTransformerInstance("XFR");

            // An empty transformer source counts as accepted and gives -1, while non-numeric text
            // and an empty bus are refused.
            Assert.True(transformer.SetProperty("SimSrcNum", ""));
            Assert.Equal(-1, transformer.SourceNum1);
            Assert.False(transformer.SetProperty("SimSrcNum2", "x"));
            Assert.False(transformer.SetProperty("SrcBusbarNum", ""));
        }

        [Fact]
        public void SetProperty_EmptyEquipmentKeepsTheOldOne()
        {
            var meter = GenieCreator.CreateMeterInstance("MTR");
            meter.SetProperty("Equip", "M1");

            // Blank equipment is refused and the old M1 stays, though AllProperties stores the
            // trimmed empty text.
            Assert.False(meter.SetProperty("Equip", "  "));
            Assert.Equal("M1", meter.Equipment);
            Assert.Equal(string.Empty, meter.AllProperties["Equip"]);
        }
    }
}
