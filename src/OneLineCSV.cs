using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OneLineConfig.Business
{
    /// <summary>
    /// This class is the representation of the OneLine.csv file.
    /// It controls the fact of creating the proper line item.
    /// 
    /// Adding and saving can then occur.
    /// </summary>
    public class OneLineCSV
    {
        /// <summary>
        /// Directory Info of the CSV file location
        /// </summary>
        private DirectoryInfo di;

        /// <summary>
        /// List of all the properties that makeup the CSV file
        /// </summary>
        List<OneLineCSVObject> OneLineItems { get; set; }

        /// <summary>
        /// Gets the count of the number of items in the OneLineItems list
        /// </summary>
        public int Count { get { return OneLineItems.Count; } }

        /// <summary>
        /// Used for mapping id to id in copysource
        /// </summary>
        ColorPaletteMap _colorMap = new ColorPaletteMap();

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public OneLineCSV()
        {
            // The list always starts empty and is never null, so Count and Save need no null
            // check.
            OneLineItems = new List<OneLineCSVObject>();
        }

        /// <summary>
        /// Constructor with project file name
        /// </summary>
        public OneLineCSV(string projectPath)
            : this()
        {
            // di stays null when the path is missing or empty, or does not exist. Save then
            // returns false instead of writing.
            if (!string.IsNullOrEmpty(projectPath))
            {
                DirectoryInfo directory = new DirectoryInfo(projectPath);

                if (directory.Exists)
                {
                    di = directory;
                }
            }
        }

        /// <summary>
        /// Adds a list of items to save
        /// </summary>
        public void AddOneLineItems(List<OneLineCSVObject> items)
        {
            // A null or empty batch is ignored, so callers may pass the result of
            // CreateOneLineObjects without checking it.
            if (items == null || items.Count == 0)
            {
                return;
            }

            OneLineItems.AddRange(items);
        }

        /// <summary>
        /// Adds the current colormap
        /// </summary>
        public void AddColorMap(ColorPaletteMap colorMap)
        {
            // Null keeps the current map, which starts as an empty ColorPaletteMap, so _colorMap
            // is never null.
            if (colorMap == null)
            {
                return;
            }

            _colorMap = colorMap;
        }

        /// <summary>
        /// Creates the csv file and adds it to the audit root folder
        /// </summary>
        public bool Save()
        {
            // Returns false without touching the disk when there is no valid folder or nothing to
            // write. Otherwise the file is always replaced.
            if (di == null)
            {
                return false;
            }

            if (OneLineItems.Count == 0)
            {
                return false;
            }


            FileInfo fi = new FileInfo(Path.Combine(di.FullName, "AdvOneLine.csv"));

            // CreateText truncates any existing AdvOneLine.csv. The file holds only this save's
            // items.
            using (StreamWriter writer = fi.CreateText())
            {
                writer.WriteLine("Component,Condition,Bus1,Bus2");

                if (_colorMap.HasMappedColors)
                {
                    writer.WriteLine("// Source Color Map");
                
                    //check to see if the converted colors are used
                    for (short colorID = 1; colorID <= ColorPaletteMap.MaxColors; colorID ++)
                    {
                        var mappedColor = _colorMap.GetMappedColorID(colorID);
                        if (mappedColor > 0)
                        {
                            writer.WriteLine(string.Format("CLR{0},{1}", colorID, mappedColor));
                        }
                    }
                }


                // Pages are grouped by name and written in key order. Within a page, sections
                // always follow the order Sources, Meters, Breakers, Transformers, ATSs.
                var pageGroups = OneLineItems.GroupBy(x => x.PageName).OrderBy(x => x.Key);

                foreach (var pageGroup in pageGroups)
                {
                    writer.WriteLine("// " + pageGroup.Key);
                    
                    // Items with TypeOfGenie None, or any kind not listed below, are never written
                    // even though they count toward Count.
                    var srcs = pageGroup.Where(x => x.TypeOfGenie == GenieType.Source);

                    if (srcs.Count() > 0)
                    {
                        writer.WriteLine("// Sources");
                        foreach (var x in srcs)
                        {
                            // Only Condition and Comment are escaped. Component, Bus1 and Bus2 are
                            // written raw, so a comma in them would shift the columns. The comment
                            // lands in a fifth column past the four-column header.
                            writer.WriteLine(
                                string.Format("{0},{1},{2},{3},{4}",
                                    x.Component,
                                    PrepareField(x.Condition),
                                    x.Bus1,
                                    x.Bus2,
                                    string.IsNullOrEmpty(x.Comment) ? string.Empty : PrepareField("// " + x.Comment)));
                        }
                    }

                    var meters = pageGroup.Where(x => x.TypeOfGenie == GenieType.Meter);

                    if (meters.Count() > 0)
                    {
                        writer.WriteLine("// Meters");
                        foreach (var x in meters)
                        {
                            writer.WriteLine(
                                string.Format("{0},{1},{2},{3},{4}",
                                    x.Component,
                                    PrepareField(x.Condition),
                                    x.Bus1,
                                    x.Bus2,
                                    string.IsNullOrEmpty(x.Comment) ? string.Empty : PrepareField("// " + x.Comment)));
                        }
                    }

                    var breakers = pageGroup.Where(x => x.TypeOfGenie == GenieType.Breaker);

                    if (breakers.Count() > 0)
                    {
                        writer.WriteLine("// Breakers");
                        foreach (var x in breakers)
                        {
                            writer.WriteLine(
                                string.Format("{0},{1},{2},{3},{4}",
                                    x.Component,
                                    PrepareField(x.Condition),
                                    x.Bus1,
                                    x.Bus2,
                                    string.IsNullOrEmpty(x.Comment) ? string.Empty : PrepareField("// " + x.Comment)));
                        }
                    }

                    var xformer = pageGroup.Where(x => x.TypeOfGenie == GenieType.Xformer);

                    if (xformer.Count() > 0)
                    {
                        writer.WriteLine("// Transformers");
                        foreach (var x in xformer)
                        {
                            writer.WriteLine(
                                string.Format("{0},{1},{2},{3},{4}",
                                    x.Component,
                                    PrepareField(x.Condition),
                                    x.Bus1,
                                    x.Bus2,
                                    string.IsNullOrEmpty(x.Comment) ? string.Empty : PrepareField("// " + x.Comment)));
                        }
                    }

                    var atss = pageGroup.Where(x => x.TypeOfGenie == GenieType.ATS);

                    if (atss.Count() > 0)
                    {
                        writer.WriteLine("// ATSs");
                        foreach (var x in atss)
                        {
                            writer.WriteLine(
                                string.Format("{0},{1},{2},{3},{4}",
                                    x.Component,
                                    PrepareField(x.Condition),
                                    x.Bus1,
                                    x.Bus2,
                                    string.IsNullOrEmpty(x.Comment) ? string.Empty : PrepareField("// " + x.Comment)));
                        }
                    }

                }
            }


            return true;
        }



        /// <summary>
        /// Escapes one CSV field. Quotes are doubled first, then the field is wrapped in quotes if
        /// it holds a quote, comma or newline. For example, a"b becomes "a""b".
        /// </summary>
        public static string PrepareField(string data)
        {
        	if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            // The quote check must come first. Wrapping before doubling would let the added outer
            // quotes be doubled too.
            if(data.Contains("\""))
            {
                data = data.Replace("\"", "\"\"");
            }

            // Only Environment.NewLine is checked. A lone "\n" on Windows would not trigger
            // quoting.
            if(data.Contains("\"") || data.Contains(",") || data.Contains(Environment.NewLine))
            {
                data = string.Format("\"{0}\"", data);
            }
            
            return data;
        }
    }

    /// <summary>
    /// An object for each line item of the .csv file
    /// </summary>
    public class OneLineCSVObject
    {
        /// <summary>
        /// The component field of the .csv file
        /// </summary>
        public string Component { get; set; }

        /// <summary>
        /// The condition field of the .csv file
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// The Bus1 field of the .csv file
        /// </summary>
        public string Bus1 { get; set; }
        /// <summary>
        /// The Bus2 field of the .csv file
        /// </summary>
        public string Bus2 { get; set; }

        /// <summary>
        /// Used for determining placement on the one-line
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// Commment on the specific item.
        /// </summary>
        public string Comment { get; set; }

        public GenieType TypeOfGenie { get; set; }

        /// <summary>
        /// Every string starts empty so Save never writes "null" into a column. TypeOfGenie None
        /// keeps the item out of every section until it is set.
        /// </summary>
        public OneLineCSVObject()
        {
            Component = string.Empty;
            Condition = string.Empty;
            Bus1 = string.Empty;
            Bus2 = string.Empty;
            PageName = string.Empty;
            Comment = string.Empty;
            TypeOfGenie = GenieType.None;
        }
    }
    
}
