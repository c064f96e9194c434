/*
 * Compares two properties and reports whether the first holds the smaller value, for use as a
 * condition.
 */
using System;

namespace Zennetor
{
    public class LessCondition : ICondition, IParametrizable
    {

        private Property prop1;
        private Property prop2;
        int parameterCount = 0;

        public LessCondition(Property prop1, Property prop2)
        {
            // Properties of different runtime types are rejected with an exception.
            if (prop1.GetType() != prop2.GetType())
            {
                throw new Exception("Both properties have to be of same type.");
            }

            this.prop1 = prop1;
            this.prop2 = prop2;

            this.parameterCount = 2;
        }

        public LessCondition() 
        {
            this.parameterCount = 0;
        }


        /// <summary>
        /// The first parameter becomes the left operand and the second the right operand; any
        /// further parameters are ignored.
        /// </summary>
        public void AddParameter(InstanceParameter par)
        {
            if (this.parameterCount == 0)
            {
                this.prop1 = (Property)par.value;
                this.parameterCount++;
            }
            else if (this.parameterCount == 1)
            {
                this.prop2 = (Property)par.value;
                this.parameterCount++;
            }
        }



        public bool CheckCondition()
        {
            // Returns false until both operands are set. Only float and int values are compared,
            // chosen by the first operand's value: 3 and 5 give true, and any other value type
            // gives false.
            if(this.parameterCount!=2) {
                return false;
            }

            if (prop1.GetValue() is float)
            {
                return (float)prop1.GetValue() < (float)prop2.GetValue();
            }

            if (prop1.GetValue() is int)
            {
                return (int)prop1.GetValue() < (int)prop2.GetValue();
            }

            return false;
        }

    }
}
