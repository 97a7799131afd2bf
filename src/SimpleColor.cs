using System.Drawing;

namespace OneLineConfig.Business
{
    /// <summary>
    /// A simple color
    /// </summary>
    public class SimpleColor
    {
        /// <summary>
        /// Alpha component
        /// </summary>
        public short AlphaComponent;

        /// <summary>
        /// Red component
        /// </summary>
        public short RedComponent;

        /// <summary>
        /// Green component
        /// </summary>
        public short GreenComponent;

        /// <summary>
        /// Blue component
        /// </summary>
        public short BlueComponent;


        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleColor"/> class.
        /// </summary>
        public SimpleColor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleColor"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        public SimpleColor(Color color)
        {
            // Byte values from Color are widened into the short fields, so each stays in 0-255.
            AlphaComponent = color.A;
            RedComponent = color.R;
            GreenComponent = color.G;
            BlueComponent = color.B;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleColor"/> class.
        /// </summary>
        /// <param name="redComponent">The red component.</param>
        /// <param name="greenComponent">The green component.</param>
        /// <param name="blueComponent">The blue component.</param>
        /// <param name="alphaComponent">The alpha component.</param>
        public SimpleColor(short redComponent, short greenComponent, short blueComponent, short alphaComponent)
        {
            // Argument order is red, green, blue, alpha, while the fields are set alpha first;
            // callers must pass red first.
            AlphaComponent = alphaComponent;
            RedComponent = redComponent;
            GreenComponent = greenComponent;
            BlueComponent = blueComponent;
        }


        /// <summary>
        /// Returns true if the color is empty.
        /// </summary>
        public bool IsEmpty => ((AlphaComponent == 0) && (BlueComponent == 0) && (GreenComponent == 0) && (RedComponent == 0));


        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <returns></returns>
        public static bool operator ==(SimpleColor color1, SimpleColor color2)
        {
            if (ReferenceEquals(color1, null))
            {
                return ReferenceEquals(color2, null);
            }

            if (ReferenceEquals(color2, null))
            {
                return false;
            }

            // Compares component values, so separate instances with equal components count as
            // equal.
            return color1.Equals(color2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <returns></returns>
        public static bool operator !=(SimpleColor color1, SimpleColor color2)
        {
            // The pattern is null avoids calling this overloaded operator recursively.
            if (color1 is null)
            {
                return !ReferenceEquals(color2, null);
            }

            if (ReferenceEquals(color2, null))
            {
                return true;
            }

            return !color1.Equals(color2);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var simpleColor = obj as SimpleColor;

            if (simpleColor == null)
            {
                return base.Equals(obj);
            }

            return Equals(simpleColor);
        }

        /// <summary>
        /// Alpha counts toward equality: two colors with the same RGB and different alpha are
        /// unequal.
        /// </summary>
        private bool Equals(SimpleColor obj)
        {
            return ((AlphaComponent == obj.AlphaComponent) && (BlueComponent == obj.BlueComponent) && (GreenComponent == obj.GreenComponent) &&
                    (RedComponent == obj.RedComponent));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the components Equals compares, so a component outside 0-255 hashes too.
            return System.HashCode.Combine(AlphaComponent, RedComponent, GreenComponent, BlueComponent);
        }
    }
}
