/*
 * Runs ProjectOneLine.Validate over small projects built with the default kinds and checks the
 * results. It checks each item's GenieConditions and IsValid, and the project's error and warning
 * counts. It also checks the cross-item rules for shared breaker numbers, missing buses and meters
 * sharing a bus. Validate is expected to rebuild each item's conditions on every run rather than
 * add to them.
 */
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// Each item's validators, then the checks across items.
    /// </summary>
    public class ValidateTests
    {
        private readonly ProjectOneLine _project = new ProjectOneLine("Plant");

        public ValidateTests()
        {
            Kinds.DefineAll();
        }

        [Fact]
        public void Validate_SetsConditionsStatesAndCounts()
        {
            // Of these four items, only the meter (no Active) and the breaker (BkrNum "x") are
            // expected to get conditions. The busbar and the source end Good.
            var busbar = _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            var source = _project.Add<Source>("SRC", 2, "P1", "SrcNum", "1", "BusbarNum", "1", "Active", "G1.On");
            var meter = _project.Add<Meter>("MTR", 3, "P1", "MtrNum", "1", "Equip", "M1", "BusbarNum", "1");
            var breaker = _project.Add<Breaker>("CB", 4, "P1", "BkrNum", "x", "Equip", "CB1", "SrcBusbarNum", "1", "DestBusbarNum", "2");

            _project.Validate();

            Assert.Equal(GenieState.Good, busbar.IsValid);
            Assert.Equal(GenieState.Good, source.IsValid);
            Assert.Equal(new[] { GenieCondition.NoLineActive }, meter.GenieConditions);
            Assert.Equal(GenieState.Warning, meter.IsValid);
            Assert.Equal(new[] { GenieCondition.InvalidBreaker }, breaker.GenieConditions);
            Assert.Equal(GenieState.Error, breaker.IsValid);
            // The counts go per item: the breaker's Error and the meter's Warning count once each,
            // and Good items count toward neither.
            Assert.Equal(1, _project.NumberOfErrors);
            Assert.Equal(1, _project.NumberOfWarnings);
        }

        [Fact]
        public void IsValid_ErrorWinsOverWarningAndValidateDropsEarlierConditions()
        {
            var meter = _project.Add<Meter>("MTR", 1, "P1", "MtrNum", "1", "BusbarNum", "1");
            _project.Add<Busbar>("BUS", 2, "P1", "BusbarNum", "1");
            _project.Validate();
            // Missing Equip gives InvalidEquipment and missing Active gives NoLineActive. With
            // both present the state is Error, so an error condition outweighs a warning.
            Assert.Equal(new[] { GenieCondition.InvalidEquipment, GenieCondition.NoLineActive }, meter.GenieConditions);
            Assert.Equal(GenieState.Error, meter.IsValid);

            meter.SetProperty("Equip", "M1");
            meter.SetProperty("Active", "M1.On");
            // A condition set by hand is expected to be gone after the next Validate. So are the
            // two earlier conditions, once Equip and Active are filled in.
            meter.SetCondition(GenieCondition.Other);
            _project.Validate();

            Assert.Empty(meter.GenieConditions);
            Assert.Equal(GenieState.Good, meter.IsValid);
        }

        [Fact]
        public void Validate_FlagsBreakerNumbersSharedByBreakersOrAnATS()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            _project.Add<Busbar>("BUS", 2, "P1", "BusbarNum", "2");
            _project.Add<Busbar>("BUS", 3, "P1", "BusbarNum", "3");
            var first = _project.Add<Breaker>("CB", 4, "P1", "BkrNum", "5", "Equip", "A", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            var second = _project.Add<Breaker>("CB", 5, "P1", "BkrNum", "5", "Equip", "B", "SrcBusbarNum", "2", "DestBusbarNum", "3");
            var third = _project.Add<Breaker>("CB", 6, "P1", "BkrNum", "6", "Equip", "C", "SrcBusbarNum", "2", "DestBusbarNum", "3");
            var unique = _project.Add<Breaker>("CB", 7, "P1", "BkrNum", "7", "Equip", "D", "SrcBusbarNum", "1", "DestBusbarNum", "3");
            // Number 5 is shared by two breakers, and number 6 by a breaker and the ATS's BkrNum1,
            // so all four get DuplicateBreaker. The ATS's BkrNum2 of 9 and the breaker numbered 7
            // share nothing. Busbars 1 to 3 exist, so no bus condition mixes in.
            var ats = _project.Add<ATS>("ATS", 8, "P1", "BkrNum1", "6", "BkrNum2", "9", "SrcBusbarNum1", "1", "SrcBusbarNum2", "2", "DestBusbarNum", "3");

            _project.Validate();

            Assert.Contains(GenieCondition.DuplicateBreaker, first.GenieConditions);
            Assert.Contains(GenieCondition.DuplicateBreaker, second.GenieConditions);
            Assert.Contains(GenieCondition.DuplicateBreaker, third.GenieConditions);
            Assert.Contains(GenieCondition.DuplicateBreaker, ats.GenieConditions);
            Assert.Empty(unique.GenieConditions);
        }

        [Fact]
        public void Validate_FlagsMissingBusesAndSharedMeterBuses()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            // No busbar is numbered 3, but the transformer's SrcBusbarNum is 3, and this source is
            // expected to raise no condition. So a transformer's bus counts as a bus the source
            // can connect to.
            var linked = _project.Add<Source>("SRC", 2, "P1", "SrcNum", "1", "BusbarNum", "3", "Active", "G1");
            _project.Add<Transformer>("XFR", 3, "P1", "SrcBusbarNum", "3", "DestBusbarNum", "1");
            var lost = _project.Add<Source>("SRC", 4, "P1", "SrcNum", "2", "BusbarNum", "7", "Active", "G2");
            var meterA = _project.Add<Meter>("MTR", 5, "P1", "MtrNum", "1", "Equip", "M1", "BusbarNum", "1", "Active", "M1.On");
            var meterB = _project.Add<Meter>("MTR", 6, "P1", "MtrNum", "2", "Equip", "M2", "BusbarNum", "1", "Active", "M2.On");
            // Neither bus 8 nor bus 9 exists for this breaker.
            var breaker = _project.Add<Breaker>("CB", 7, "P1", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "8", "DestBusbarNum", "9");

            _project.Validate();

            Assert.Empty(linked.GenieConditions);
            Assert.Equal(new[] { GenieCondition.NoBusbar }, lost.GenieConditions);
            Assert.Equal(GenieState.Error, lost.IsValid);
            // Both meters sit on bus 1. meterA is expected to get only DuplicateBusbar, and meterB
            // to end at Warning.
            Assert.Equal(new[] { GenieCondition.DuplicateBusbar }, meterA.GenieConditions);
            Assert.Equal(GenieState.Warning, meterB.IsValid);
            Assert.Equal(new[] { GenieCondition.NoSourceOrDestinationBus }, breaker.GenieConditions);
        }
    }
}
