/*
 * Checks the colour palette: entries made of two colours each, looked up by index or by value,
 * mapped from another index, bounded in range, and compared by their components.
 */
using System;
using System.Drawing;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// The colour palette and its map.
    /// </summary>
    public class ColorPaletteMapTests
    {
        private readonly ColorPaletteMap _palette = new ColorPaletteMap();

        [Fact]
        public void Palette_CreatesFindsAndMapsColours()
        {
            _palette.CreateColor(2, Color.Red, Color.White);
            _palette.CreateColor(3, new SimpleColor(0, 0, 255, 255), new SimpleColor(Color.Black));
            // The eight numbers are two colours of four components each, read as red, green, blue,
            // alpha: 1,2,3,4 and then 5,6,7,8.
            _palette.CreateColor(4, 1, 2, 3, 4, 5, 6, 7, 8);
            var blue = new ComplexColor { Color1 = new SimpleColor(Color.Blue), Color2 = new SimpleColor(Color.Black) };

            // (0,0,255,255) equals Color.Blue component for component, so looking up the blue pair
            // finds index 3.
            Assert.Equal(3, _palette.GetColorID(blue));
            Assert.True(_palette.GetColor(3) == blue);
            Assert.Equal(new SimpleColor(5, 6, 7, 8), _palette.GetColor(4).Color2);
            Assert.False(_palette.HasMappedColors);

            _palette.MapColor(10, 2);
            _palette.MapColor(11, blue);

            Assert.True(_palette.HasMappedColors);
            Assert.Equal(2, _palette.GetMappedColorID(10));
            Assert.Same(_palette.GetColor(3), _palette.GetMappedColor(11));

            _palette.RemoveMappedColor(10);
            // A removed mapping reads back as -1, and ResetColors leaves every entry empty.
            Assert.Equal(-1, _palette.GetMappedColorID(10));
            _palette.ResetMappedColors();
            Assert.False(_palette.HasMappedColors);
            _palette.ResetColors();
            Assert.True(_palette.GetColor(2).Color1.IsEmpty);
        }

        [Fact]
        public void Palette_ThrowsForAnIndexOutOfRange()
        {
            // Index 0 and index 256 both throw, for palette entries and for the map alike.
            Assert.Throws<ArgumentOutOfRangeException>(() => _palette.GetColor(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => _palette.CreateColor(256, Color.Red, Color.Red));
            Assert.Throws<ArgumentOutOfRangeException>(() => _palette.MapColor(1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => _palette.GetMappedColor(0));
        }

        [Fact]
        public void MapColor_WithAColourNotInThePaletteLeavesTheMap()
        {
            _palette.MapColor(5, 2);

            // Mapping to a colour not in the palette changes nothing, so index 5 keeps 2.
            _palette.MapColor(5, new ComplexColor { Color1 = new SimpleColor(Color.Green) });

            Assert.Equal(2, _palette.GetMappedColorID(5));
        }

        [Fact]
        public void GetMappedColor_FallsBackToColourOne()
        {
            _palette.CreateColor(1, Color.White, Color.White);

            // An index with no mapping falls back to colour 1.
            Assert.Same(_palette.GetColor(1), _palette.GetMappedColor(7));
        }

        [Fact]
        public void Colours_AreEqualByComponents()
        {
            Assert.True(new SimpleColor(1, 2, 3, 4) == new SimpleColor(1, 2, 3, 4));
            Assert.True(new SimpleColor(1, 2, 3, 4) != new SimpleColor(1, 2, 3, 5));
            Assert.False(new SimpleColor() == null);
            // Color.Red converts to 255,0,0,255, so both hash alike. ComplexColor compares its two
            // colours, and comparing with null gives false.
            Assert.Equal(new SimpleColor(Color.Red).GetHashCode(), new SimpleColor(255, 0, 0, 255).GetHashCode());
            var left = new ComplexColor { Color2 = new SimpleColor(Color.Red) };
            Assert.True(left != new ComplexColor());
            Assert.True(left.Equals(new ComplexColor { Color2 = new SimpleColor(Color.Red) }));
            Assert.False(left.Equals(null));
        }
    }
}
