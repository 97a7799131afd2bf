/*
 * Checks, for items added to a fresh project in each test, what each default kind shows in its
 * property grid. It also checks which values the kind writes back, its Comment and its Clone.
 */
using System.Collections.Generic;
using System.Linq;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// What each kind shows, what it writes back, its clone and its comment.
    /// </summary>
    public class ItemViewTests
    {
        private readonly ProjectOneLine _project = new ProjectOneLine("Plant");

        public ItemViewTests()
        {
            Kinds.DefineAll();
        }

        /// <summary>
        /// Formats each displayed row as Key=Value, adds a trailing * on advanced rows and joins
        /// them with "; ", for example "GenieName=CB4*".
        /// </summary>
        private static string Rows(ABasicProperties genie) =>
            string.Join("; ", genie.GetPropertiesToDisplay().Select(x => $"{x.Key}={x.Value}{(x.Advanced ? "*" : "")}"));

        [Fact]
        public void Views_ShowFixedRowsThenOtherPropertiesAndWriteBackPositiveNumbers()
        {
            var breaker = _project.Add<Breaker>("CB", 4, "P1", "BkrNum", "7", "Equip", "CB7", "SrcBusbarNum", "x", "DestBusbarNum", "2", "Rating", "400A");
            var meter = _project.Add<Meter>("MTR", 5, "P1", "MtrNum", "3", "Equip", "M3", "BusbarNum", "0");
            var transformer = _project.Add<Transformer>("XFR", 6, "P1", "SrcBusbarNum", "3", "DestBusbarNum", "7");

            // The kind's mapped rows come first and are not advanced. They show raw text even when
            // it is not a number (SrcBusbarNum=x). GenieName, ANNum and every other property,
            // including the unmapped Rating, follow as advanced rows.
            Assert.Equal("ID=7; Equip=CB7; SrcBusbarNum=x; DestBusbarNum=2; GenieName=CB4*; ANNum=4*; BkrNum=7*; Rating=400A*", Rows(breaker));
            Assert.Equal("ID=3; Equip=M3; BusbarNum=0; Active=; GenieName=MTR5*; ANNum=5*; MtrNum=3*", Rows(meter));
            // With SimSrcNum unset, the transformer's ID row is expected to show its two bus
            // numbers as "3|7".
            Assert.Equal("ID=3|7; SrcBusbarNum=3; DestBusbarNum=7; SimSrcNum=; SimSrcNum2=; GenieName=XFR6*; ANNum=6*", Rows(transformer));
            // Only positive numbers are written back, so SrcBusbarNum "x" and the meter's
            // BusbarNum "0" are left out. The meter's Active is written even when empty.
            Assert.Equal(new Dictionary<string, string> { { "BkrNum", "7" }, { "DestBusbarNum", "2" } }, breaker.GetPropertiesToSet());
            Assert.Equal(new Dictionary<string, string> { { "MtrNum", "3" }, { "Active", "" } }, meter.GetPropertiesToSet());
            Assert.Equal("CB7", breaker.Comment);

            var clone = (Breaker)breaker.Clone();
            // The clone keeps the kind's key name BkrNum but none of the item's values: the number
            // is -1, Equipment is empty and there are no properties.
            Assert.Equal((-1, "", 0, "BkrNum"), (clone.BreakerNum, clone.Equipment, clone.AllProperties.Count, clone.BreakerNumberKey));
        }

        [Fact]
        public void Views_OfSourcesAtssAndBusbars()
        {
            var source = _project.Add<Source>("SRC", 1, "P1", "SrcNum", "2", "BusbarNum", "-3");
            var ats = _project.Add<ATS>("ATS", 2, "P1", "BkrNum1", "1", "BkrNum2", "2", "SrcBusbarNum1", "1", "SrcBusbarNum2", "2", "DestBusbarNum", "3");
            var busbar = _project.Add<Busbar>("BUS", 3, "P1", "BusbarNum", "4", "Active", "B.On");

            Assert.Equal("ID=2; BusbarNum=-3; Active=; GenieName=SRC1*; ANNum=1*; SrcNum=2*", Rows(source));
            Assert.Equal(new Dictionary<string, string> { { "SrcNum", "2" }, { "Active", "" } }, source.GetPropertiesToSet());
            Assert.Equal("ID=1; ID2=2; SrcBusbarNum1=1; SrcBusbarNum2=2; DestBusbarNum=3; GenieName=ATS2*; ANNum=2*; BkrNum1=1*; BkrNum2=2*", Rows(ats));
            Assert.Equal(5, ats.GetPropertiesToSet().Count);
            Assert.Equal("ID=4; GenieName=BUS3*; ANNum=3*; BusbarNum=4*; Active=B.On*", Rows(busbar));
            // A busbar writes back only its BusbarNum; its Active "B.On" is shown but not written.
            Assert.Equal(new Dictionary<string, string> { { "BusbarNum", "4" } }, busbar.GetPropertiesToSet());
        }
    }
}
