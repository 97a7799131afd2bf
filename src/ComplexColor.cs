namespace OneLineConfig.Business
{
    /// <summary>
    /// A complex color
    /// </summary>
    public class ComplexColor
    {
        /// <summary>
        /// The poly fill and line color.
        /// </summary>
        public SimpleColor Color1 = new SimpleColor();
        
        /// <summary>
        /// The poly outline and text color.
        /// </summary>
        public SimpleColor Color2 = new SimpleColor();


        /// <summary>
        /// Initializes a new instance of the <see cref="ComplexColor"/> class.
        /// </summary>
        public ComplexColor()
        {
        }


        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <returns></returns>
        public static bool operator ==(ComplexColor color1, ComplexColor color2)
        {
            // Both null counts as equal; a single null never does.
            if (ReferenceEquals(color1, null))
            {
                return ReferenceEquals(color2, null);
            }

            if (ReferenceEquals(color2, null))
            {
                return false;
            }

            // Compares by component values, not by reference, so two separate instances with the
            // same colors are equal.
            return color1.Equals(color2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <returns></returns>
        public static bool operator !=(ComplexColor color1, ComplexColor color2)
        {
            // Written as the exact negation of ==; keep the two operators in step.
            if (ReferenceEquals(color1, null))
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
            // The as cast gives null for null or for another type; then the base reference
            // comparison decides.
            var complexColor = obj as ComplexColor;

            // Uses the overloaded == above, which for a null left side gives true only if the
            // right side is null too.
            if (complexColor == null)
            {
                return base.Equals(obj);
            }

            return Equals(complexColor);
        }

        private bool Equals(ComplexColor obj)
        {
            // Both parts must match; equal fill colors with different outline colors are unequal.
            return (Color1.Equals(obj.Color1) && (Color2.Equals(obj.Color2)));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // XOR of the two part hashes keeps equal colors giving equal hashes, matching Equals.
            return Color1.GetHashCode() ^ Color2.GetHashCode();
        }
    }
}
