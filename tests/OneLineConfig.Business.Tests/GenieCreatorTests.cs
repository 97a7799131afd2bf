/*
 * Checks GenieCreator's registry of kinds. Each Define call checks its information and delegates
 * before registering an identifier, GetGenieType and the Create methods look that identifier up,
 * and Reset clears it all. The registry lives on the static GenieCreator, so the constructor
 * resets it and every test starts with no kinds defined.
 */
using System;
using System.Collections.Generic;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// Defining kinds, looking them up and creating their instances.
    /// </summary>
    public class GenieCreatorTests
    {
        public GenieCreatorTests()
        {
            GenieCreator.Reset();
        }

        [Fact]
        public void Define_RegistersEachKindAndCreatesFreshInstances()
        {
            Assert.True(Kinds.DefineSource());
            Assert.True(Kinds.DefineBusbar());
            Assert.True(Kinds.DefineBreaker());
            Assert.True(Kinds.DefineMeter());
            Assert.True(Kinds.DefineTransformer());
            Assert.True(Kinds.DefineATS());

            // Lookups ignore case (src, Cb), and an unknown identifier gives GenieType.None.
            Assert.Equal(GenieType.Source, GenieCreator.GetGenieType("src"));
            Assert.Equal(GenieType.Busbar, GenieCreator.GetGenieType("BUS"));
            Assert.Equal(GenieType.Breaker, GenieCreator.GetGenieType("Cb"));
            Assert.Equal(GenieType.Meter, GenieCreator.GetGenieType("MTR"));
            Assert.Equal(GenieType.Xformer, GenieCreator.GetGenieType("XFR"));
            Assert.Equal(GenieType.ATS, GenieCreator.GetGenieType("ATS"));
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("Unknown"));

            // Each call gives a new instance with default values, so setting 4 on the first leaves
            // the second at -1.
            var first = GenieCreator.CreateBreakerInstance("cb");
            first.SetProperty("BkrNum", "4");
            var second = GenieCreator.CreateBreakerInstance("CB");
            Assert.NotSame(first, second);
            Assert.Equal(-1, second.BreakerNum);
            Assert.Equal("BkrNum", second.BreakerNumberKey);
            Assert.NotNull(GenieCreator.CreateSourceInstance("SRC"));
            Assert.NotNull(GenieCreator.CreateBusbarInstance("BUS"));
            Assert.NotNull(GenieCreator.CreateMeterInstance("MTR"));
            Assert.NotNull(GenieCreator.CreateTransformerInstance("XFR"));
            Assert.NotNull(GenieCreator.CreateATSInstance("ATS"));
            // Passing another kind's identifier to a Create method gives null.
            Assert.Null(GenieCreator.CreateBreakerInstance("BUS"));

            // After Reset the identifiers are gone again.
            GenieCreator.Reset();
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("CB"));
            Assert.Null(GenieCreator.CreateBreakerInstance("CB"));
        }

        [Fact]
        public void Define_RefusesMissingFieldsNullDelegatesAndRepeatedIdentifiers()
        {
            // The breaker lacks Equip, the meter's Active generator is null, the ATS has only one
            // of its two generators, and the source is given false with an empty condition list.
            // Each one is refused, and its identifier stays undefined.
            Assert.False(GenieCreator.DefineBreaker(new GenericGenieInformation("CB") { ID = "BkrNum", Node1 = "Src", Node2 = "Dest" },
                true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<Breaker>(x => "on"), null));
            Assert.False(GenieCreator.DefineMeter(new GenericGenieInformation("MTR") { ID = "MtrNum", Equip = "Equip", Node1 = "Bus", Active = "Active" },
                true, null, null, GenieState.Warning, true, null, true, null, null, null));
            Assert.False(GenieCreator.DefineATS(new GenericGenieInformation("ATS") { ID = "1", ID2 = "2", Node1 = "a", Node2 = "b", Node3 = "c" },
                true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<ATS>(x => "on"), null, null));
            Assert.False(GenieCreator.DefineSource(new GenericGenieInformation("SRC") { ID = "SrcNum", Node1 = "Bus", Active = "Active" },
                false, null, new List<GenieCondition>(), GenieState.Warning, true, null, true, null, new StringGenerator<Source>(x => "on"), null));
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("CB"));
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("MTR"));
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("ATS"));
            Assert.Equal(GenieType.None, GenieCreator.GetGenieType("SRC"));

            Assert.True(Kinds.DefineBusbar());
            // A second definition under bus, the same identifier as BUS but for case, is refused,
            // and the first keeps its BusbarNum key.
            Assert.False(GenieCreator.DefineBusbar(new GenericGenieInformation("bus") { ID = "OtherNum" },
                true, null, null, GenieState.Warning, true, null, true, null, null));
            Assert.Equal("BusbarNum", GenieCreator.CreateBusbarInstance("BUS").BusbarNumberKey);
        }

        [Fact]
        public void Define_UsesTheCallersOwnConditionsValidatorsAndCreators()
        {
            var creator = new OneLineObjectCreator<Breaker>
            {
                TypeOfGenieToExport = GenieType.Breaker,
                GetID = new StringGenerator<Breaker>(x => "X" + x.BreakerNum),
                GetActive = new StringGenerator<Breaker>(x => x.Active),
                GetBus1 = new StringGenerator<Breaker>(x => x.SourceBus.ToString()),
                GetBus2 = new StringGenerator<Breaker>(x => x.DestinationBus.ToString()),
            };
            // This definition passes its own condition lists, validators and creator table, keyed
            // by predicate, in place of the defaults.
            Assert.True(GenieCreator.DefineBreaker(new GenericGenieInformation("OWN") { ID = "Num", Equip = "Eq", Node1 = "S", Node2 = "D" },
                false, new List<GenieCondition> { GenieCondition.InvalidBreaker }, new List<GenieCondition> { GenieCondition.InvalidEquipment }, GenieState.Good,
                false, new List<GenieValidator<Breaker>>
                {
                    new GenieValidator<Breaker>(x => x.BreakerNum < 1, GenieCondition.InvalidBreaker),
                    new GenieValidator<Breaker>(x => x.Equipment.Length == 0, GenieCondition.InvalidEquipment),
                    new GenieValidator<Breaker>(x => x.SourceBus == x.DestinationBus, GenieCondition.SameSourceAndDestinationBus),
                },
                false, new Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>> { { x => x.SourceBus > 0, new List<OneLineObjectCreator<Breaker>> { creator } } },
                new StringGenerator<Breaker>(x => "B" + x.BreakerNum), new StringGenerator<Breaker>(x => "note " + x.Equipment)));
            var breaker = GenieCreator.CreateBreakerInstance("OWN");
            breaker.SetProperty("Num", "3");
            breaker.SetProperty("Eq", "E");
            breaker.SetProperty("S", "1");
            breaker.SetProperty("D", "1");
            breaker.Validate();

            // Only the third validator fires: BreakerNum 3 is not below 1, E is not empty, and
            // source and destination are both 1. SameSourceAndDestinationBus is in neither of the
            // condition lists passed, and the state stays Good.
            Assert.Equal(new[] { GenieCondition.SameSourceAndDestinationBus }, breaker.GenieConditions);
            Assert.Equal(GenieState.Good, breaker.IsValid);
            // The predicate SourceBus > 0 holds for bus 1, so the one creator makes the one row.
            // BKRX3 is X3 from GetID with a BKR prefix, and B3 matches the 'B' + BreakerNum
            // generator read back through Active. Each bus is written as text, and the comment
            // note E comes from the last generator.
            var row = Assert.Single(breaker.CreateOneLineObjects());
            Assert.Equal(("BKRX3", "B3", "1", "1", "note E"), (row.Component, row.Condition, row.Bus1, row.Bus2, row.Comment));
        }
    }
}
