/*
 * Tests the pieces a caller defines its own item kinds with. GenericGenieInformation maps roles to
 * property names. OneLineObjectCreator holds StringGenerator instances that turn an item into an
 * exported row. GenieHelper.GetValue builds readers for fields, properties or literal text, and
 * EnumHelper parses kind, state and condition names. The constructor rebuilds the default kinds
 * first, because the tests read and replace definitions held in the static GenieCreator.
 */
using System;
using System.Collections.Generic;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// The helpers a caller builds its own kinds with.
    /// </summary>
    public class HelperTests
    {
        public HelperTests()
        {
            Kinds.DefineAll();
        }

        [Fact]
        public void Helpers_BuildACallersOwnKindFromSettingsText()
        {
            // The role names are given in mixed case ("id", "EQUIP", "node2"), and the kind is
            // added later as "own". The test expects both lookups to ignore case, and expects the
            // extra "Colour" entry not to stop DefineBreaker from returning true.
            var info = new GenericGenieInformation("OWN");
            info.SetProperty("id", "Num");
            info.SetProperty("EQUIP", "Eq");
            info.SetProperty("Node1", "S");
            info.SetProperty("node2", "D");
            info.SetProperty("Colour", "red");
            var creator = new OneLineObjectCreator<Breaker> { TypeOfGenieToExport = EnumHelper.ParseGenieType("breaker") };
            creator.SetProperty("ID", new StringGenerator<Breaker>(GenieHelper.GetValue<Breaker>("FIELD", "ID")));
            // The condition joins the Tag property and the literal "0" with "<>". The row is
            // expected to read "CB5.Open != 0", so the exported condition shows "<>" as "!=".
            creator.SetProperty("condition", new StringGenerator<Breaker>("{0} <> {1}", new[] { GenieHelper.GetValue<Breaker>("PROPERTY", "Tag"), GenieHelper.GetValue<Breaker>("TEXT", "0") }));
            creator.SetProperty("NODE1", new StringGenerator<Breaker>(GenieHelper.GetValue<Breaker>("FIELD", "node1")));
            creator.SetProperty("NODE2", new StringGenerator<Breaker>(GenieHelper.GetValue<Breaker>("FIELD", "NODE2")));
            // The predicate x => true sends every breaker of this kind to the one creator, which
            // is why CreateOneLineObjects below gives a single row.
            Assert.True(GenieCreator.DefineBreaker(info, false, new List<GenieCondition> { EnumHelper.ParseCondition("invalidbreaker") },
                new List<GenieCondition>(), EnumHelper.ParseGenieState("warning"), true, null,
                false, new Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>> { { x => true, new List<OneLineObjectCreator<Breaker>> { creator } } },
                new StringGenerator<Breaker>(x => "on"), null));
            var project = new ProjectOneLine("Plant");
            var breaker = project.Add<Breaker>("own", 1, "P1", "Num", "5", "Tag", "CB5.Open", "S", "1", "D", "2");
            project.Validate();

            var row = Assert.Single(breaker.CreateOneLineObjects());

            Assert.Equal(GenieState.Warning, breaker.IsValid);
            // Component "BKR5" is the breaker prefix joined to the ID 5 read from Num, in the same
            // way the meter row below reads "MTR1". Bus1 and Bus2 come from S and D through the
            // node mappings.
            Assert.Equal(("BKR5", "CB5.Open != 0", "1", "2"), (row.Component, row.Condition, row.Bus1, row.Bus2));
        }

        [Fact]
        public void CreateOneLineObject_IsNullWithoutItsGeneratorsOrForAnotherKind()
        {
            var breaker = GenieCreator.CreateBreakerInstance("CB");
            var id = new StringGenerator<Breaker>(x => "1");
            // Only the ID, Bus1 and Active generators are set. The test expects that to be enough
            // for a meter row, but expects null when exporting a breaker or a busbar.
            var creator = new OneLineObjectCreator<Breaker> { TypeOfGenieToExport = GenieType.Breaker, GetID = id, GetBus1 = id, GetActive = id };

            Assert.Null(creator.CreateOneLineObject(breaker, GenieType.Breaker));
            creator.TypeOfGenieToExport = GenieType.Meter;
            var row = creator.CreateOneLineObject(breaker, GenieType.Breaker);
            // With no Bus2 generator, the meter row's Bus2 is the empty string, not null.
            Assert.Equal(("MTR1", ""), (row.Component, row.Bus2));
            creator.TypeOfGenieToExport = GenieType.Busbar;
            Assert.Null(creator.CreateOneLineObject(breaker, GenieType.Breaker));
        }

        /// <summary>
        /// Each expected string lists the six reads in order: breaker, busbar, meter, source,
        /// transformer, ats. A mapped field gives the item's value, and an unset number gives -1
        /// (the meter has no MtrNum). A field the kind lacks echoes the requested name. Active and
        /// ACTIVE2 run the kind's generators, so Equip "CB" gives "CB.Closed". An unknown property
        /// and a null type read "".
        /// </summary>
        [Theory]
        [InlineData("FIELD", "ID", "7|3|-1|4|2|1")]
        [InlineData("field", "Node1", "1|Node1|1|3|5|5")]
        [InlineData("FIELD", "NODE2", "-1|NODE2|NODE2|NODE2|-1|-1")]
        [InlineData("FIELD", "NODE3", "NODE3|NODE3|NODE3|NODE3|NODE3|4")]
        [InlineData("FIELD", "Active", "CB.Closed||M.On|G.On|Active|Active")]
        [InlineData("FIELD", "ACTIVE2", "ACTIVE2|ACTIVE2|ACTIVE2|ACTIVE2|ACTIVE2|ATS.Emergency")]
        [InlineData("FIELD", "EQUIP", "CB|EQUIP||EQUIP|EQUIP|EQUIP")]
        [InlineData("FIELD", "ID2", "ID2|ID2|ID2|ID2|6|2")]
        [InlineData("PROPERTY", "Extra", "x|x|x|x|x|x")]
        [InlineData("PROPERTY", "Missing", "|||||")]
        [InlineData("TEXT", "Fixed", "Fixed|Fixed|Fixed|Fixed|Fixed|Fixed")]
        [InlineData(null, "ID", "|||||")]
        public void GetValue_ReadsFieldsPropertiesOrLiteralText(string type, string value, string expected)
        {
            var breaker = Item(GenieCreator.CreateBreakerInstance("CB"), "BkrNum", "7", "Equip", "CB", "SrcBusbarNum", "1");
            var busbar = Item(GenieCreator.CreateBusbarInstance("BUS"), "BusbarNum", "3", "Active", "");
            var meter = Item(GenieCreator.CreateMeterInstance("MTR"), "Equip", "", "BusbarNum", "1", "Active", "M.On");
            var source = Item(GenieCreator.CreateSourceInstance("SRC"), "SrcNum", "4", "BusbarNum", "3", "Active", "G.On");
            var transformer = Item(GenieCreator.CreateTransformerInstance("XFR"), "SimSrcNum", "2", "SimSrcNum2", "6", "SrcBusbarNum", "5");
            var ats = Item(GenieCreator.CreateATSInstance("ATS"), "BkrNum1", "1", "BkrNum2", "2", "SrcBusbarNum1", "5", "DestBusbarNum", "4");

            var read = string.Join("|",
                GenieHelper.GetValue<Breaker>(type, value)(breaker),
                GenieHelper.GetValue<Busbar>(type, value)(busbar),
                GenieHelper.GetValue<Meter>(type, value)(meter),
                GenieHelper.GetValue<Source>(type, value)(source),
                GenieHelper.GetValue<Transformer>(type, value)(transformer),
                GenieHelper.GetValue<ATS>(type, value)(ats));

            Assert.Equal(expected, read);
        }

        /// <summary>
        /// Sets the name, value pairs, then Extra=x on every item for the PROPERTY Extra row. An
        /// odd-length array makes properties[i + 1] run past the end.
        /// </summary>
        private static T Item<T>(T genie, params string[] properties) where T : ABasicProperties
        {
            for (int i = 0; i < properties.Length; i += 2)
            {
                genie.SetProperty(properties[i], properties[i + 1]);
            }
            genie.SetProperty("Extra", "x");
            return genie;
        }

        [Fact]
        public void EnumHelper_IgnoresCaseAndFallsBackForUnknownText()
        {
            // Parsing ignores case but accepts only the enum names. "Transformer" is not a
            // GenieType name, so it gives None, as null does. Unknown states fall back to Error,
            // and unknown or empty conditions fall back to Other.
            Assert.Equal(GenieType.Xformer, EnumHelper.ParseGenieType("XFORMER"));
            Assert.Equal(GenieType.ATS, EnumHelper.ParseGenieType("ats"));
            Assert.Equal(GenieType.None, EnumHelper.ParseGenieType("Transformer"));
            Assert.Equal(GenieType.None, EnumHelper.ParseGenieType(null));
            Assert.Equal(GenieState.Good, EnumHelper.ParseGenieState("GOOD"));
            Assert.Equal(GenieState.Error, EnumHelper.ParseGenieState("fine"));
            Assert.Equal(GenieCondition.NoSourceOrDestinationBus, EnumHelper.ParseCondition("nosourceordestinationbus"));
            Assert.Equal(GenieCondition.Other, EnumHelper.ParseCondition("Duplicate"));
            Assert.Equal(GenieCondition.Other, EnumHelper.ParseCondition(""));
        }
    }
}
