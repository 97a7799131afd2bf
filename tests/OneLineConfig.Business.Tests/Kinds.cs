/*
 * Defines the six default kinds through GenieCreator with fixed property names, and fills test
 * items through AddGenie and SetProperty. DefineAll calls Reset, then defines sources, busbars,
 * breakers, meters, transformers and ATS units in that order, ignoring the returned flags. These
 * definitions go through static GenieCreator calls that every test class shares, so parallel test
 * runs are switched off for the whole assembly.
 */
using System.Linq;
using OneLineConfig.Business;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// Defines each kind the way a caller does, with GenieCreator's defaults, and fills items
    /// through AddGenie and SetProperty.
    /// </summary>
    internal static class Kinds
    {
        public static bool DefineSource() => GenieCreator.DefineSource(
            new GenericGenieInformation("SRC") { ID = "SrcNum", Node1 = "BusbarNum", Active = "Active" },
            true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<Source>(x => x.Active), null);

        public static bool DefineBusbar() => GenieCreator.DefineBusbar(
            new GenericGenieInformation("BUS") { ID = "BusbarNum", Active = "Active" },
            true, null, null, GenieState.Warning, true, null, true, null, null);

        /// <summary>
        /// Each breaker's active text is its Equip value plus ".Closed", so Equip "CB" gives
        /// "CB.Closed".
        /// </summary>
        public static bool DefineBreaker() => GenieCreator.DefineBreaker(
            new GenericGenieInformation("CB") { ID = "BkrNum", Equip = "Equip", Node1 = "SrcBusbarNum", Node2 = "DestBusbarNum" },
            true, null, null, GenieState.Warning, true, null, true, null,
            new StringGenerator<Breaker>("{0}.Closed", new[] { GenieHelper.GetValue<Breaker>("FIELD", "EQUIP") }), null);

        public static bool DefineMeter() => GenieCreator.DefineMeter(
            new GenericGenieInformation("MTR") { ID = "MtrNum", Equip = "Equip", Node1 = "BusbarNum", Active = "Active" },
            true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<Meter>(x => x.Active), null);

        public static bool DefineTransformer() => GenieCreator.DefineTransformer(
            new GenericGenieInformation("XFR") { ID = "SimSrcNum", ID2 = "SimSrcNum2", Node1 = "SrcBusbarNum", Node2 = "DestBusbarNum" },
            true, null, null, GenieState.Warning, true, null, true, null, null);

        /// <summary>
        /// The second generator is the one GetValue reads for ACTIVE2, which gives "ATS.Emergency".
        /// </summary>
        public static bool DefineATS() => GenieCreator.DefineATS(
            new GenericGenieInformation("ATS") { ID = "BkrNum1", ID2 = "BkrNum2", Node1 = "SrcBusbarNum1", Node2 = "SrcBusbarNum2", Node3 = "DestBusbarNum" },
            true, null, null, GenieState.Warning, true, null, true, null,
            new StringGenerator<ATS>(x => "ATS.Normal"), new StringGenerator<ATS>(x => "ATS.Emergency"), null);

        public static void DefineAll()
        {
            GenieCreator.Reset();
            DefineSource();
            DefineBusbar();
            DefineBreaker();
            DefineMeter();
            DefineTransformer();
            DefineATS();
        }

        /// <summary>
        /// Adds one item and sets its properties, given as name, value pairs.
        /// </summary>
        public static T Add<T>(this ProjectOneLine project, string kind, short an, string page, params string[] properties)
            where T : ABasicProperties
        {
            // The genie name joins the kind and the AN number, so "CB" and 4 give "CB4", which the
            // views show as the GenieName row.
            var genie = project.AddGenie(kind, an, page, kind + an);
            // properties holds name, value pairs; an odd length makes properties[i + 1] run past
            // the end.
            for (int i = 0; i < properties.Length; i += 2)
            {
                genie.SetProperty(properties[i], properties[i + 1]);
            }
            // The cast throws InvalidCastException if the kind's item is not a T.
            return (T)genie;
        }

        /// <summary>
        /// Lists UpdatedGenies as "page/AN property old-&gt;new", joined by "; ". A BkrNum change
        /// from 7 to 8 on page P1, AN 4 reads "P1/4 BkrNum 7-&gt;8".
        /// </summary>
        public static string Changes(this ProjectOneLine project) =>
            string.Join("; ", project.UpdatedGenies.Select(x => $"{x.PageName}/{x.ANNum} {x.PropertyName} {x.OriginalValue}->{x.NewValue}"));
    }
}
