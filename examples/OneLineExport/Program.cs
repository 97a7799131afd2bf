/*
 * Drives the business library end to end from top-level statements. The kind definitions must come
 * first, because AddGenie looks each item's kind up by its identifier. Items are then added,
 * renumbered, validated, browsed and saved, all through the one ProjectOneLine instance that the
 * local functions Add and Print share. SaveConfiguration is given the change list that
 * AutoNumberAll fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using OneLineConfig.Business;

// Defines the six kinds with GenieCreator's defaults, fills two pages, renumbers them from
// scratch, validates them and writes AdvOneLine.csv into the folder given (the current one
// when none is).
string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();

// All six definitions pass the same flags and nulls, so they differ only in their property keys
// and in the generators that make each item's condition text.
GenieCreator.DefineSource(new GenericGenieInformation("Generator") { ID = "SrcNum", Node1 = "BusbarNum", Active = "Active" },
    true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<Source>(x => x.Active), null);
GenieCreator.DefineBusbar(new GenericGenieInformation("Busbar") { ID = "BusbarNum", Active = "Active" },
    true, null, null, GenieState.Warning, true, null, true, null, null);
GenieCreator.DefineBreaker(new GenericGenieInformation("Breaker") { ID = "BkrNum", Equip = "Equip", Node1 = "SrcBusbarNum", Node2 = "DestBusbarNum" },
    true, null, null, GenieState.Warning, true, null, true, null,
    new StringGenerator<Breaker>("{0}.Closed", new[] { GenieHelper.GetValue<Breaker>("FIELD", "EQUIP") }), null);
GenieCreator.DefineMeter(new GenericGenieInformation("Meter") { ID = "MtrNum", Equip = "Equip", Node1 = "BusbarNum", Active = "Active" },
    true, null, null, GenieState.Warning, true, null, true, null, new StringGenerator<Meter>(x => x.Active), null);
GenieCreator.DefineTransformer(new GenericGenieInformation("Transformer") { ID = "SimSrcNum", ID2 = "SimSrcNum2", Node1 = "SrcBusbarNum", Node2 = "DestBusbarNum" },
    true, null, null, GenieState.Warning, true, null, true, null, null);
// ATS is the one kind given two generators, one per breaker; for breaker numbers 1 and 2 they give
// ATS1.Normal and ATS2.Emergency.
GenieCreator.DefineATS(new GenericGenieInformation("ATS") { ID = "BkrNum1", ID2 = "BkrNum2", Node1 = "SrcBusbarNum1", Node2 = "SrcBusbarNum2", Node3 = "DestBusbarNum" },
    true, null, null, GenieState.Warning, true, null, true, null,
    new StringGenerator<ATS>(x => "ATS" + x.BreakerNum1 + ".Normal"), new StringGenerator<ATS>(x => "ATS" + x.BreakerNum2 + ".Emergency"), null);

var project = new ProjectOneLine("Plant");
// Properties arrive as name/value pairs, so an odd count makes properties[i + 1] run past the end.
// The kind must be one of the identifiers defined above, because AddGenie returns null for an
// unknown one (see CollectTests). The element name joins kind and AN number, so Busbar and 7 give
// Busbar7.
void Add(string kind, short an, string page, params string[] properties)
{
    var genie = project.AddGenie(kind, an, page, kind + an);
    for (int i = 0; i < properties.Length; i += 2)
    {
        genie.SetProperty(properties[i], properties[i + 1]);
    }
}

// AN numbers repeat across pages (Main and Loads both have 1 and 2), since items are told apart by
// page and AN number together.
Add("Busbar", 1, "Main", "BusbarNum", "10", "Active", "MAIN_BUS.On");
Add("Busbar", 2, "Main", "BusbarNum", "20");
Add("Generator", 3, "Main", "SrcNum", "7", "BusbarNum", "10", "Active", "GEN1.Running");
Add("Breaker", 4, "Main", "BkrNum", "5", "Equip", "CB_MAIN", "SrcBusbarNum", "10", "DestBusbarNum", "20");
Add("Meter", 5, "Main", "MtrNum", "3", "Equip", "MTR_MAIN", "BusbarNum", "10");
Add("Transformer", 6, "Main", "SrcBusbarNum", "20", "DestBusbarNum", "30");
Add("Busbar", 7, "Main", "BusbarNum", "30");
Add("Busbar", 1, "Loads", "BusbarNum", "1");
Add("Busbar", 2, "Loads", "BusbarNum", "2");
Add("Busbar", 3, "Loads", "BusbarNum", "3");
Add("ATS", 4, "Loads", "BkrNum1", "1", "BkrNum2", "2", "SrcBusbarNum1", "1", "SrcBusbarNum2", "2", "DestBusbarNum", "3");

// Passing true renumbers every kind from scratch rather than fixing only bad or repeated numbers.
// A breaker moved from 5 to 1 would print as 'Main AN4 Breaker BkrNum: 5 -> 1'.
foreach (var change in project.AutoNumberAll(true))
{
    Console.WriteLine($"{change.PageName} AN{change.ANNum} {change.TypeOfGenie} {change.PropertyName}: {change.OriginalValue} -> {change.NewValue}");
}

// Validation must run before the state queries and the save below, which read the conditions it
// sets; items left in error are not written to the file.
project.Validate();
Console.WriteLine($"Errors: {project.NumberOfErrors}, warnings: {project.NumberOfWarnings}");

// Walks the hierarchy depth first, printing each node with the combined state of the items its
// queries match and indenting each level two more spaces; a node matching nothing reports Error
// (see BrowseTests).
void Print(ProjectHierarchy node, string indent)
{
    Console.WriteLine($"{indent}{node.Name}: {project.GetGenieStateBy(node.Queries)}");
    node.Children.ForEach(child => Print(child, indent + "  "));
}
Print(project.GetHierarchyByPage(), string.Empty);

// Colour index 2 gets red and white, then index 1 is mapped to it, which the export writes as a
// Source Color Map section.
var palette = new ColorPaletteMap();
palette.CreateColor(2, Color.Red, Color.White);
palette.MapColor(1, 2);
// ToList hands over a separate list, since the save empties UpdatedGenies and the changes passed
// end up in SavedGenies.
project.SaveConfiguration(project.UpdatedGenies.ToList(), folder, palette);
Console.WriteLine(Path.Combine(folder, "AdvOneLine.csv"));
