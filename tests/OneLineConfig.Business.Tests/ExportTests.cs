/*
 * Checks the AdvOneLine.csv that SaveConfiguration writes. The file has a header and an optional
 * colour map section, then each page with one commented section per kind and one
 * Component,Condition,Bus1,Bus2,Comment row per valid item. Each test gets its own temporary
 * folder, removed in Dispose. Each project is validated before saving, since items in error are
 * left out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// SaveConfiguration writes AdvOneLine.csv.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance keeps one test from reading another test's file.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("oneline").FullName;

        public ExportTests()
        {
            Kinds.DefineAll();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string[] Lines() => File.ReadAllLines(Path.Combine(_folder, "AdvOneLine.csv"));

        [Fact]
        public void SaveConfiguration_WritesThePageWithColourMapAndKeepsTheChanges()
        {
            var project = new ProjectOneLine("Plant");
            project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            project.Add<Busbar>("BUS", 2, "P1", "BusbarNum", "2");
            project.Add<Source>("SRC", 3, "P1", "SrcNum", "1", "BusbarNum", "1", "Active", "GEN1.On");
            project.Add<Breaker>("CB", 4, "P1", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            project.Validate();
            var palette = new ColorPaletteMap();
            palette.CreateColor(3, Color.Red, Color.White);
            palette.MapColor(1, 3);
            var changes = new List<UpdatedGenie> { new UpdatedGenie { PageName = "P1", ANNum = 4, PropertyName = "BkrNum", NewValue = "1" } };

            // Busbars get no rows, and the source has no second bus or comment, so its row ends in
            // two commas. The change list passed ends up in SavedGenies, and UpdatedGenies is
            // emptied.
            Assert.True(project.SaveConfiguration(changes, _folder, palette));

            Assert.Equal(new[]
            {
                "Component,Condition,Bus1,Bus2",
                "// Source Color Map",
                "CLR1,3",
                "// P1",
                "// Sources",
                "SRC1,GEN1.On,1,,",
                "// Breakers",
                "BKR1,CB1.Closed,1,2,// CB1",
            }, Lines());
            Assert.Equal(changes, project.SavedGenies);
            Assert.Empty(project.UpdatedGenies);
        }

        [Fact]
        public void SaveConfiguration_WritesPagesInOrderAndSectionsInOrderAndLeavesOutErrors()
        {
            var project = new ProjectOneLine("Plant");
            project.Add<Busbar>("BUS", 1, "B", "BusbarNum", "1");
            project.Add<Busbar>("BUS", 2, "B", "BusbarNum", "2");
            project.Add<ATS>("ATS", 3, "B", "BkrNum1", "7", "BkrNum2", "8", "SrcBusbarNum1", "1", "SrcBusbarNum2", "2", "DestBusbarNum", "3");
            project.Add<Transformer>("XFR", 4, "B", "SimSrcNum", "5", "SimSrcNum2", "6", "SrcBusbarNum", "2", "DestBusbarNum", "3");
            project.Add<Transformer>("XFR", 5, "B", "SrcBusbarNum", "1", "DestBusbarNum", "3");
            project.Add<Transformer>("XFR", 6, "B", "SimSrcNum", "5", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            project.Add<Meter>("MTR", 7, "B", "MtrNum", "1", "Equip", "M\"1", "BusbarNum", "1", "Active", "A,B");
            project.Add<Breaker>("CB", 8, "A", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            project.Add<Breaker>("CB", 9, "A", "BkrNum", "x", "Equip", "CB2", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            project.Validate();

            // Null changes and a null palette are both accepted: no colour map section is written
            // and SavedGenies stays empty.
            Assert.True(project.SaveConfiguration(null, _folder, null));

            // Page A is written before B though it was added later, and the breaker numbered x is
            // left out. Fields holding a comma or a quote are quoted, with inner quotes doubled,
            // as for A,B and M"1. A transformer row joins its buses as 2|3 and its sources as 5|6,
            // or 0|0 with no sources; the one with a single source is left out as InvalidSource.
            // An ATS gives one row per breaker.
            Assert.Equal(new[]
            {
                "Component,Condition,Bus1,Bus2",
                "// A",
                "// Breakers",
                "BKR1,CB1.Closed,1,2,// CB1",
                "// B",
                "// Meters",
                "MTR1,\"A,B\",1,,\"// M\"\"1\"",
                "// Transformers",
                "XFR2|3,5|6,2,3,",
                "XFR1|3,0|0,1,3,",
                "// ATSs",
                "BKR7,ATS.Normal,1,3,",
                "BKR8,ATS.Emergency,2,3,",
            }, Lines());
            Assert.Contains(GenieCondition.InvalidSource, project.Transformers[2].GenieConditions);
            Assert.Empty(project.SavedGenies);
        }

        [Fact]
        public void SaveConfiguration_IsFalseWithNoFolderOrNothingToWrite()
        {
            var project = new ProjectOneLine("Plant");
            project.Add<Source>("SRC", 1, "A", "SrcNum", "1", "BusbarNum", "1", "Active", "G1");
            project.Add<Breaker>("CB", 2, "A", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            project.Validate();
            var onlyErrors = new ProjectOneLine("Errors");
            onlyErrors.Add<Breaker>("CB", 1, "A", "BkrNum", "1", "Equip", "CB1", "SrcBusbarNum", "8", "DestBusbarNum", "9");
            onlyErrors.Validate();

            // A missing folder and a project holding nothing but errors both return false and
            // leave no file behind.
            Assert.False(project.SaveConfiguration(null, Path.Combine(_folder, "missing"), null));
            Assert.False(onlyErrors.SaveConfiguration(null, _folder, null));
            Assert.False(File.Exists(Path.Combine(_folder, "AdvOneLine.csv")));
        }
    }
}
