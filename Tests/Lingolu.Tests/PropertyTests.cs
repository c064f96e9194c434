/*
 * Checks the Zennetor property classes as the level file uses them. Each test builds a property by
 * reflection from its class name, then parses a value attribute. It checks that ToString reads
 * back as the same value, that SetValueByString flags bad text and keeps the old value, and that
 * Reset returns to the parsed value.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    public class PropertyTests
    {
        private static Property Parse(string className, string value)
        {
            // The type is looked up as "Zennetor." plus the class name in Property's own assembly;
            // a name not found there gives null, and Activator.CreateInstance then throws
            // ArgumentNullException.
            Property property = (Property)Activator.CreateInstance(typeof(Property).Assembly.GetType("Zennetor." + className));
            property.Parse(new XElement("Property", new XAttribute("class", className), new XAttribute("name", "p"), new XAttribute("value", value)));
            return property;
        }

        // The editor writes ToString back into the level file, which must read it back unchanged.
        [Theory]
        [InlineData("FloatProperty", "-1.25")]
        [InlineData("IntProperty", "-7")]
        [InlineData("BoolProperty", "True")]
        [InlineData("Vector2Property", "0.5, -2")]
        [InlineData("Vector3Property", "1, 2.5, -3")]
        [InlineData("QuaternionProperty", "0, 0.70710677, 0, 0.70710677")]
        public void ToStringReadsBackAsTheSameValue(string className, string value)
        {
            Property property = Parse(className, value);
            Assert.Equal(value, property.ToString());
            // Besides the text, the value parsed from ToString must equal the first one, so
            // formatting may lose no precision, as with 0.70710677.
            Assert.Equal(property.GetValue(), Parse(className, property.ToString()).GetValue());
        }

        // SetValueByString returns true on failure and then keeps the value; Reset goes back to
        // the parsed one.
        [Theory]
        [InlineData("FloatProperty", "0", "2.5", "2,5")]
        [InlineData("IntProperty", "0", "42", "4.2")]
        [InlineData("Vector2Property", "0, 0", "1, 2", "1")]
        [InlineData("Vector3Property", "0, 0, 0", "1, 2, 3", "1, 2, x")]
        [InlineData("QuaternionProperty", "0, 0, 0, 1", "0, 1, 0, 0", "0, 1, 0")]
        public void SetValueByStringReportsFailure(string className, string initial, string good, string bad)
        {
            Property property = Parse(className, initial);

            // Each bad text fails differently: "2,5" uses a comma as the decimal mark, "4.2" is no
            // int, and the vectors and quaternion have too few or unreadable components.
            Assert.True(property.SetValueByString(bad));
            Assert.Equal(initial, property.ToString());

            Assert.False(property.SetValueByString(good));
            Assert.Equal(good, property.ToString());

            // Reset goes back to the parsed value even after a successful SetValueByString.
            property.Reset();
            Assert.Equal(initial, property.ToString());
        }

        [Fact]
        public void ThreeQuaternionValuesAreEulerAnglesXYZ()
        {
            Quaternion q = ((QuaternionProperty)Parse("QuaternionProperty", "0.1, 0.2, 0.3")).Value;
            // Three values are X, Y, Z Euler angles, so yaw takes the Y value 0.2, pitch X 0.1 and
            // roll Z 0.3. The absolute dot product accepts q and -q, which are the same rotation.
            Assert.True(Math.Abs(Quaternion.Dot(Quaternion.CreateFromYawPitchRoll(0.2f, 0.1f, 0.3f), q)) > 0.99999f);
        }
    }
}
