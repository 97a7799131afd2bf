/*
 * Checks the project's auto-numbering on small projects built through the Add<T> helper, reading
 * the outcome through the Changes() text. That text writes each change as page/AN, property and
 * old->new, joined by '; '. Without reset, only bad or repeated numbers move and empty Actives are
 * filled. With reset, every number is redone in page order, and the links pointing at a renumbered
 * busbar or source follow it in the same pass.
 */
using System.Linq;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// Auto-numbering that keeps good numbers, and auto-numbering from scratch.
    /// </summary>
    public class AutoNumberTests
    {
        private readonly ProjectOneLine _project = new ProjectOneLine("Plant");

        /// <summary>
        /// xUnit builds a new instance per test, so the kinds are defined and the project is fresh
        /// before each one.
        /// </summary>
        public AutoNumberTests()
        {
            Kinds.DefineAll();
        }

        [Fact]
        public void AutoNumberAll_WithoutReset_FixesOnlyBadNumbersAndFillsActives()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1", "Active", "BUS1.On");
            _project.Add<Breaker>("CB", 2, "P1", "BkrNum", "2", "Equip", "A", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            _project.Add<Breaker>("CB", 3, "P1", "BkrNum", "2", "Equip", "B", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            _project.Add<Breaker>("CB", 4, "P1", "BkrNum", "x", "Equip", "C", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            _project.Add<ATS>("ATS", 5, "P1", "BkrNum1", "1", "BkrNum2", "2", "SrcBusbarNum1", "1", "SrcBusbarNum2", "2", "DestBusbarNum", "3");
            _project.Add<Source>("SRC", 6, "P1", "SrcNum", "3", "BusbarNum", "1", "Active", "G3");
            _project.Add<Source>("SRC", 7, "P1", "SrcNum", "", "BusbarNum", "1");
            var transformer = _project.Add<Transformer>("XFR", 8, "P1", "SimSrcNum", "3", "SimSrcNum2", "9", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            _project.Add<Meter>("MTR", 9, "P1", "MtrNum", "1", "Equip", "M1", "BusbarNum", "1");
            _project.Add<Meter>("MTR", 10, "P1", "MtrNum", "1", "Equip", "M2", "BusbarNum", "1", "Active", "M2.On");

            // Breaker numbers 2 (CB2) and 1 (the ATS's BkrNum1) are kept. The bad x takes the
            // first free number, 3; the repeated 2 on AN3 takes 4; the ATS's BkrNum2, which
            // clashes with CB2, takes 5. Source 7 gets 1 although the transformer names sources 3
            // and 9, and the transformer itself is left alone. Items with no Active take BUS1.On
            // from busbar 1, and meter 10's repeated number 1 becomes 2.
            var changes = _project.AutoNumberAll(false);

            Assert.Equal("P1/4 BkrNum x->3; P1/3 BkrNum 2->4; P1/5 BkrNum2 2->5; " +
                         "P1/7 SrcNum ->1; P1/7 Active ->BUS1.On; " +
                         "P1/9 Active ->BUS1.On; P1/10 MtrNum 1->2", _project.Changes());
            Assert.Equal(_project.UpdatedGenies, changes);
            Assert.Equal((3, 9), (transformer.SourceNum1, transformer.SourceNum2));
            // Renumbering edits the items in place and keeps the list in its added order: CB2,
            // CB3, CB4.
            Assert.Equal(new[] { 2, 4, 3 }, _project.Breakers.Select(x => x.BreakerNum));
        }

        [Fact]
        public void AutoNumberMeters_LeavesActiveEmptyWhenItsBusbarsDisagree()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1", "Active", "A.On");
            _project.Add<Busbar>("BUS", 2, "P2", "BusbarNum", "1", "Active", "B.On");
            var meter = _project.Add<Meter>("MTR", 3, "P1", "MtrNum", "1", "Equip", "M1", "BusbarNum", "1");

            // Two busbars numbered 1 on different pages disagree on Active, so without reset the
            // meter's Active stays empty. With reset, the one change fills in A.On, the Active of
            // the P1 busbar.
            Assert.Empty(_project.AutoNumberMeters(false));
            Assert.Equal(string.Empty, meter.Active);

            Assert.Single(_project.AutoNumberMeters(true));
            Assert.Equal("A.On", meter.Active);
        }

        [Fact]
        public void AutoNumberAll_WithReset_RenumbersInPageOrderAndLinksFollow()
        {
            _project.Add<Busbar>("BUS", 1, "B", "BusbarNum", "2", "Active", "X.On");
            _project.Add<Busbar>("BUS", 2, "B", "BusbarNum", "3");
            _project.Add<Transformer>("XFR", 3, "B", "SimSrcNum", "4", "SimSrcNum2", "6", "SrcBusbarNum", "2", "DestBusbarNum", "3");
            _project.Add<Source>("SRC", 4, "B", "SrcNum", "6", "BusbarNum", "3", "Active", "G6");
            _project.Add<Meter>("MTR", 5, "B", "MtrNum", "8", "Equip", "M8", "BusbarNum", "3", "Active", "M8.On");
            _project.Add<Busbar>("BUS", 1, "A", "BusbarNum", "5", "Active", "X.On");
            _project.Add<Busbar>("BUS", 2, "A", "BusbarNum", "7");
            _project.Add<Source>("SRC", 3, "A", "SrcNum", "4", "BusbarNum", "5", "Active", "G4");
            _project.Add<Breaker>("CB", 4, "A", "BkrNum", "9", "Equip", "CB9", "SrcBusbarNum", "5", "DestBusbarNum", "7");

            // Page A is numbered before page B even though B's items were added first. Each
            // renumbered source or busbar is followed at once by the links pointing at it: source
            // 4 becomes 1, and the transformer's SimSrcNum 4 becomes 1 with it. Busbar B/2 keeps
            // 3, so neither it nor the links to 3 appear as changes.
            _project.AutoNumberAll(true);

            Assert.Equal("A/4 BkrNum 9->1; " +
                         "A/3 SrcNum 4->1; B/3 SimSrcNum 4->1; B/4 SrcNum 6->2; B/3 SimSrcNum2 6->2; " +
                         "B/5 MtrNum 8->1; " +
                         "A/1 BusbarNum 5->1; A/3 BusbarNum 5->1; A/4 SrcBusbarNum 5->1; " +
                         "A/2 BusbarNum 7->2; A/4 DestBusbarNum 7->2; " +
                         "B/1 BusbarNum 2->1; B/3 SrcBusbarNum 2->1", _project.Changes());
            var transformer = _project.Transformers[0];
            Assert.Equal((1, 2, 1, 3), (transformer.SourceNum1, transformer.SourceNum2, transformer.SourceBus, transformer.DestinationBus));
            Assert.Equal(new[] { 3, 1 }, _project.Sources.Select(x => x.BusbarNum));
            Assert.Equal(3, _project.Meters[0].MonitoredBus);
        }

        [Fact]
        public void AutoNumberAll_WithReset_KeepsTheLinksOfABusbarThatKeepsItsNumber()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            _project.Add<Busbar>("BUS", 2, "P1", "BusbarNum", "2");
            var source = _project.Add<Source>("SRC", 3, "P1", "SrcNum", "1", "BusbarNum", "1", "Active", "GEN1.On");
            var breaker = _project.Add<Breaker>("CB", 4, "P1", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "1", "DestBusbarNum", "2");

            // Numbers already in sequence give no changes, and the links to them are left as they
            // are.
            Assert.Empty(_project.AutoNumberAll(true));

            Assert.Equal(1, source.BusbarNum);
            Assert.Equal((1, 2), (breaker.SourceBus, breaker.DestinationBus));
        }

        [Fact]
        public void AutoNumberBusbars_GivesLinksToNoBusbarAFreshNumberOnlyWhenReset()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "4");
            var breaker = _project.Add<Breaker>("CB", 2, "P1", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "4", "DestBusbarNum", "8");

            // No busbar is numbered 8, so the DestBusbarNum 8 link is left alone without reset;
            // with reset it takes the next number after the renumbered busbar, 2.
            Assert.Empty(_project.AutoNumberBusbars(false));
            Assert.Equal((4, 8), (breaker.SourceBus, breaker.DestinationBus));

            _project.AutoNumberBusbars(true);

            Assert.Equal("P1/1 BusbarNum 4->1; P1/2 SrcBusbarNum 4->1; P1/2 DestBusbarNum 8->2", _project.Changes());
        }
    }
}
