/*
 * Is true when the first of two properties holds a greater value than the second. The properties
 * come either from the constructor, which demands the same runtime type for both, or from two
 * AddParameter calls in order. CheckCondition compares float or int values and returns false for
 * any other type.
 */
using System;

namespace Zennetor
{
    public class GreaterCondition : ICondition, IParametrizable
    {
        private Property prop1;
        private Property prop2;

        private int parameterCount;

        public GreaterCondition(Property prop1, Property prop2)
        {
            if (prop1.GetType() != prop2.GetType())
            {
                throw new Exception("Both properties have to be of same type.");
            }
            
            this.prop1 = prop1;
            this.prop2 = prop2;
            this.parameterCount = 2;
        }

        public GreaterCondition()
        {
            parameterCount = 0;
        }

        /// <summary>
        /// Add parameter to the comparison
        /// </summary>
        /// <param name="par">The parameter to add</param>
        public void AddParameter(InstanceParameter par)
        {
            // The first call fills prop1 and the second fills prop2; later calls are ignored.
            // Unlike the constructor, this path does no type check.
            if (parameterCount == 0)
            {
                prop1 = (Property)par.value;
                parameterCount++;
            }
            else if (parameterCount == 1)
            {
                prop2 = (Property)par.value;
                parameterCount++;
            }
        }

        /// <summary>
        /// Check if prop1 > prop2.
        /// </summary>
        /// <returns></returns>
        public bool CheckCondition()
        {
            // While fewer than two properties are set, the result is false rather than an
            // exception.
            if (parameterCount != 2)
            {
                return false;
            }

            // The type of prop1's value picks the comparison, so prop2 must hold the same type or
            // the cast throws. For example, 3.5f against 2f gives true.
            if (prop1.GetValue() is float)
            {
                return (float)prop1.GetValue() > (float)prop2.GetValue();
            }
            else if (prop1.GetValue() is int)
            {
                return ((int)prop1.GetValue() > (int)prop2.GetValue());
            }

            return false;
        }

    }
}
