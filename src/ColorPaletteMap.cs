using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace OneLineConfig.Business
{
    /// <summary>
    /// Color palette map
    /// </summary>
    public class ColorPaletteMap
    {
        /// <summary>
        /// The max number of colors
        /// </summary>
        public const short MaxColors = 255;


        /// <summary>
        /// Returns true if any mapped colors exist
        /// </summary>
        public bool HasMappedColors => _dicColorMap.Values.Any(x => x >= 0);

        /// <summary>
        /// Keys 1-255 always hold an entry once constructed; -1 marks a slot with no mapping, so
        /// lookups never miss a key.
        /// </summary>
        private Dictionary<short, short> _dicColorMap = new Dictionary<short, short>();
        /// <summary>
        /// Sized MaxColors + 1 so a color ID can index the array directly; element 0 exists but IDs
        /// handed out and accepted start at 1.
        /// </summary>
        private ComplexColor[] _complexColors = new ComplexColor[MaxColors + 1];


        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPaletteMap"/> class.
        /// </summary>
        public ColorPaletteMap()
        {
            // Fills every map key with -1 first, so GetMappedColorID and GetMappedColor can read
            // any valid index without a missing-key exception.
            ResetMappedColors();
            // Every slot gets its own ComplexColor instance, so GetColor never returns null and
            // CreateColor can edit the returned object in place.
            ResetColors();
        }


        /// <summary>
        /// Creates a color.
        /// </summary>
        /// <param name="index">The index of the color.</param>
        /// <param name="color1">The poly fill and line color.</param>
        /// <param name="color2">The poly outline and text color.</param>
        public void CreateColor(short index, Color color1, Color color2)
        {
            // System.Drawing.Color components are bytes, so each converted component is within
            // 0-255.
            CreateColor(index, new SimpleColor(color1), new SimpleColor(color2));
        }

        /// <summary>
        /// Creates a color.
        /// </summary>
        /// <param name="index">The index of the color.</param>
        /// <param name="color1">The poly fill and line color.</param>
        /// <param name="color2">The poly outline and text color.</param>
        public void CreateColor(short index, SimpleColor color1, SimpleColor color2)
        {
            // A null color silently leaves the slot unchanged instead of throwing.
            if ((color1 == null) || (color2 == null))
            {
                return;
            }

            CreateColor(index, color1.RedComponent, color1.GreenComponent, color1.BlueComponent, color1.AlphaComponent,
                        color2.RedComponent, color2.GreenComponent, color2.BlueComponent, color2.AlphaComponent);
        }


        /// <summary>
        /// Creates a color.
        /// </summary>
        /// <param name="index">The index of the color.</param>
        /// <param name="redColor1">The color1 red component.</param>
        /// <param name="greenColor1">The color1 green component.</param>
        /// <param name="blueColor1">The color1 blue component.</param>
        /// <param name="alphaColor1">The color1 alpha component.</param>
        /// <param name="redColor2">The color2 red component.</param>
        /// <param name="greenColor2">The color2 green component.</param>
        /// <param name="blueColor2">The color2 blue component.</param>
        /// <param name="alphaColor2">The color2 alpha component.</param>
        public void CreateColor(short index, short redColor1, short greenColor1, short blueColor1, short alphaColor1,
                                short redColor2, short greenColor2, short blueColor2, short alphaColor2)
        {
            // GetColor returns the stored instance, so these assignments change the palette entry
            // itself; an out-of-range index throws before anything is written.
            var complexColor = GetColor(index);
            complexColor.Color1.AlphaComponent = alphaColor1;
            complexColor.Color1.RedComponent = redColor1;
            complexColor.Color1.GreenComponent = greenColor1;
            complexColor.Color1.BlueComponent = blueColor1;

            complexColor.Color2.AlphaComponent = alphaColor2;
            complexColor.Color2.RedComponent = redColor2;
            complexColor.Color2.GreenComponent = greenColor2;
            complexColor.Color2.BlueComponent = blueColor2;
        }


        /// <summary>
        /// Returns the color for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public ComplexColor GetColor(short index)
        {
            // Index 0 is rejected even though the array has a slot for it.
            if ((index < 1) || (index > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Index must be 1-" + MaxColors);
            }

            return _complexColors[index];
        }

        /// <summary>
        /// Returns the color id for the specified color.
        /// </summary>
        /// <param name="complexColor">Color of the complex.</param>
        /// <returns></returns>
        public short GetColorID(ComplexColor complexColor)
        {
            if (complexColor == null)
            {
                throw new ArgumentNullException(nameof(complexColor));
            }

            // Matching uses ComplexColor ==, which compares component values, so the lowest index
            // holding equal colors wins, not necessarily the same instance. After ResetColors
            // every slot is equal, so any default color gives 1.
            for (short index = 1; index <= MaxColors; index++)
            {
                if (_complexColors[index] == complexColor)
                {
                    return index;
                }
            }

            // -1 means no slot holds an equal color; callers such as MapColor test for this.
            return -1;
        }

        /// <summary>
        /// Returns the mapped color id for the specified color index.
        /// </summary>
        /// <param name="colorIndex">Index of the color.</param>
        /// <returns></returns>
        public short GetMappedColorID(short colorIndex)
        {
            if ((colorIndex < 0) || (colorIndex > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(colorIndex), "Color Index must be 0-" + MaxColors);
            }

            // Index 0 is accepted here only as an alias for slot 254; GetMappedColor and MapColor
            // reject 0.
            if (colorIndex == 0)
            {
                return _dicColorMap[254];
            }

            // Returns -1 for an unmapped slot rather than throwing.
            return _dicColorMap[colorIndex];
        }

        /// <summary>
        /// Returns the mapped color for the specifed index.
        /// </summary>
        /// <param name="colorIndex">Index of the color.</param>
        /// <returns></returns>
        public ComplexColor GetMappedColor(short colorIndex)
        {
            if ((colorIndex < 1) || (colorIndex > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(colorIndex), "Color Index must be 1-" + MaxColors);
            }

            // Unmapped slots hold -1, so this test separates real mappings from the -1 marker.
            if (_dicColorMap[colorIndex] > 0)
            {
                return _complexColors[_dicColorMap[colorIndex]];
            }

            // Falls back to the color in slot 1 whenever the index has no mapping.
            return _complexColors[1]; //default to white
        }


        /// <summary>
        /// Maps the color.
        /// </summary>
        /// <param name="colorIndex">Index of the color in the color map.</param>
        /// <param name="mappedColorID">The color id to map to.</param>
        public void MapColor(short colorIndex, short mappedColorID)
        {
            if ((colorIndex < 1) || (colorIndex > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(colorIndex), "Color Index must be 1-" + MaxColors);
            }

            if ((mappedColorID < 1) || (mappedColorID > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(mappedColorID), "Mapped Color ID must be 1-" + MaxColors);
            }

            // Overwrites any existing mapping; several indexes may share one mapped ID.
            _dicColorMap[colorIndex] = mappedColorID;
        }

        /// <summary>
        /// Maps the color.
        /// </summary>
        /// <param name="colorIndex">Index of the color in the color map.</param>
        /// <param name="mappedColor">The mapped color.</param>
        public void MapColor(short colorIndex, ComplexColor mappedColor)
        {
            // Finds the slot by value, so a color equal to an earlier slot maps to that earlier
            // ID.
            short id = GetColorID(mappedColor);

            // A color not found in the palette (-1) leaves the current mapping unchanged instead
            // of throwing.
            if (id > 0)
            {
                MapColor(colorIndex, id);
            }
        }

        /// <summary>
        /// Removes the mapped color from the specifed index.
        /// </summary>
        /// <param name="colorIndex">Index of the color.</param>
        public void RemoveMappedColor(short colorIndex)
        {
            if ((colorIndex < 1) || (colorIndex > MaxColors))
            {
                throw new ArgumentOutOfRangeException(nameof(colorIndex), "Color Index must be 1-" + MaxColors);
            }

            // -1 is the unmapped marker that HasMappedColors and GetMappedColor test for.
            _dicColorMap[colorIndex] = -1;
        }


        /// <summary>
        /// Sets the colors back to their default values.
        /// </summary>
        public void ResetColors()
        {
            // Starts at 0 so slot 0 is never null either, although the public API does not hand it
            // out.
            for (short index = 0; index <= MaxColors; index++)
            {
                _complexColors[index] = new ComplexColor();
            }
        }

        /// <summary>
        /// Resets all mapped colors back to their default values.
        /// </summary>
        public void ResetMappedColors()
        {
            // Runs 1-255 to match the range RemoveMappedColor accepts; key 0 is never stored.
            for (short index = 1; index <= MaxColors; index++)
            {
                RemoveMappedColor(index);
            }
        }
    }
}
